using System;
using UnityEngine;

namespace Monetisation
{
    /// <summary>
    /// One type of chest: the item that stands for it in the inventory, what it can hold and how
    /// long it takes to unlock.
    /// </summary>
    [CreateAssetMenu(menuName = "Monetisation/Chest")]
    public class ChestData : ScriptableObject
    {
        public Item chestItem;
        public ItemChanceData[] itemChanceDataList;
        public RangedInt numberOfSlots;
        public float minUnlockSeconds;
        public float maxUnlockSeconds;

        public TimeSpan MinUnlockTime
        {
            get { return TimeSpan.FromSeconds(minUnlockSeconds); }
        }

        public TimeSpan MaxUnlockTime
        {
            get { return TimeSpan.FromSeconds(maxUnlockSeconds); }
        }
    }

    /// <summary>
    /// One possible content of a chest and the limits on how much of it one opening gives.
    /// </summary>
    [Serializable]
    public class ItemChanceData
    {
        public Item item;
        public int weighting;
        public RangedInt numberPerSlot;
        public int maxNumberOfSlots;
        public int maxAmountOfItems;
        // Zero means no cap.
        public int maxAllowedInInventory;
    }

    [Serializable]
    public struct RangedInt
    {
        public int min;
        public int max;
    }

    /// <summary>
    /// A chest counting down; it can be opened once UnlockTime has passed.
    /// </summary>
    public class ChestUnlockInfo
    {
        public ChestData chestType;
        public DateTime UnlockTime;
    }
}

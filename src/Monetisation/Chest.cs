using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Monetisation
{
    public class Chest
    {
        public readonly ChestData data;
        // The time at which the chest can be opened
        public DateTime unlockTime;
        // If the chest is unlocking it means it is counting down until it can be opened
        public bool unlocking;
        int totalWeight;
        List<ItemChanceData> potentialItems;
        List<SlotInfo> filledSlots;

        public Chest(ItemChanceData[] itemChanceData, RangedInt numberOfSlots)
        {
            data = ScriptableObject.CreateInstance<ChestData>();
            data.itemChanceDataList = itemChanceData;
            data.numberOfSlots = numberOfSlots;
        }
        public Chest(ChestData data)
        {
            this.data = data;
        }

        // Randomises the unlock time based off of this chest’s minimum and maximum unlock time
        public void StartUnlock()
        {
            // Only a chest the player holds can start counting down.
            if (Inventory.Instance.GetItemCount(data.chestItem) <= 0)
                return;

            long min = data.MinUnlockTime.Ticks;
            long max = data.MaxUnlockTime.Ticks;

            // Ticks go through float because Random.Range takes floats; the result is cast back to
            // ticks.
            float unlockTime = UnityEngine.Random.Range(min, max);


            this.unlockTime = DateTime.Now + new TimeSpan((long)unlockTime);

            unlocking = true;

            Inventory.Instance.AddChestUnlock(data, this.unlockTime);
        }

        /// Opens the chest and returns the items within it
        public virtual List<SlotInfo> Open()
        {
            if (Inventory.Instance.HasUnlockedChest(data) == false)
                return null;
            // The unlock record is removed before rolling, so each unlock yields one opening.
            Inventory.Instance.RemoveUnlockedChest(data);

            // Integer Random.Range excludes its upper bound, hence the +1; min 2, max 4 yields 2,
            // 3 or 4 slots.
            int slotCount = UnityEngine.Random.Range(data.numberOfSlots.min, data.numberOfSlots.max + 1);
            potentialItems = new List<ItemChanceData>(data.itemChanceDataList);
            Item item = EquipmentManager.instance.GetRandomLockedCosmetic();

            // if there are no cosmetics to unlock remove the option
            if (item == null)
            {
                potentialItems.Remove(potentialItems.Find(x => x.item.name == "cosmetic"));
            }
            // An item already at its inventory cap has no room left to roll.
            potentialItems.RemoveAll(x => x.maxAllowedInInventory != 0 && Inventory.Instance.GetItemCount(x.item) >= x.maxAllowedInInventory);
            filledSlots = new List<SlotInfo>();
            totalWeight = potentialItems.Sum(x => x.weighting);

            for (int i = 0; i < slotCount; i++)
            {
                FillSlot();
            }


            return filledSlots;
        }

        void FillSlot()
        {
            int randomChoice = UnityEngine.Random.Range(0, totalWeight);
            int currentTotalWeight = 0;
            foreach (ItemChanceData itemChance in potentialItems)
            {
                currentTotalWeight += itemChance.weighting;
                if (randomChoice >= currentTotalWeight)
                    continue;

                AddItemToSlot(itemChance);
                break;
            }
        }

        void AddItemToSlot(ItemChanceData itemChance)
        {
            int cap = itemChance.maxAllowedInInventory;
            bool capped = cap != 0;

            int amount = UnityEngine.Random.Range(itemChance.numberPerSlot.min, itemChance.numberPerSlot.max + 1);

            Item cosmetic = null;
            if (itemChance.item.name == "cosmetic")
            {
                // set the item to the locked cosmetic
                cosmetic = EquipmentManager.instance.GetRandomLockedCosmetic();
                // Removed after one pick so an opening holds at most one cosmetic slot.
                potentialItems.Remove(itemChance);
                totalWeight -= itemChance.weighting;
            }

            // A cap of zero means uncapped; otherwise the amount is cut to the room left after what
            // is held and what earlier slots give, e.g. cap 10, 7 held, roll 5 gives 3.
            filledSlots.Add(new SlotInfo() { amount = capped ? Math.Min(amount, cap - Inventory.Instance.GetItemCount(itemChance.item) - filledSlots.Where(x => x.item == itemChance.item).Sum(x => x.amount)) : amount, item = cosmetic == null ? itemChance.item : cosmetic });

            List<SlotInfo> sameItemSlots = filledSlots.FindAll(x => x.item == itemChance.item);
            // An entry drops out once it reaches its slot limit, its total amount or the inventory
            // cap, and its weight leaves the total so later rolls cover only the remaining
            // entries.
            if (sameItemSlots.Count >= itemChance.maxNumberOfSlots
                || sameItemSlots.Sum(x => x.amount) >= itemChance.maxAmountOfItems
                || capped && Inventory.Instance.GetItemCount(itemChance.item) + sameItemSlots.Sum(x => x.amount) >= cap)
            {
                if (potentialItems.Remove(itemChance))
                    totalWeight -= itemChance.weighting;
            }
        }
    }
}

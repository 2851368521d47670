using System;

namespace Monetisation
{
    /// <summary>
    /// An item and an amount: a chest slot, an inventory count or an item limit.
    /// </summary>
    [Serializable]
    public class SlotInfo
    {
        public Item item;
        public int amount;
    }
}

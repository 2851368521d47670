using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace Monetisation
{
    /// <summary>
    /// What the player owns: item counts, per-item limits and the chests counting down. The asset
    /// holds the starting inventory; the live copy is Instance, saved to inventory.json.
    /// </summary>
    [CreateAssetMenu(menuName = "Monetisation/Inventory")]
    public class Inventory : ScriptableObject
    {
        // Raise when the file format changes, so older files are replaced by a fresh start.
        const int VERSION = 1;
        const string VERSION_KEY = "inventory_version";

        public static Inventory Instance { get; private set; }

        public static string SavePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "inventory.json");
            }
        }

        // Counts per item, and the most of an item the player may hold (no entry: no limit).
        public List<SlotInfo> items = new List<SlotInfo>();
        public List<SlotInfo> itemLimits = new List<SlotInfo>();

        List<ChestUnlockInfo> unlockingChests = new List<ChestUnlockInfo>();

        // Raised after every save so the UI can show the new state.
        public event Action OnSave;

        public static bool IsCurrentVersion()
        {
            return PlayerPrefs.GetInt(VERSION_KEY, 0) == VERSION;
        }

        public static void SetNewInstance(Inventory inventory)
        {
            Instance = inventory;
        }

        /// <summary>
        /// Makes a copy of the starting inventory the live one, so the asset itself never changes.
        /// </summary>
        public static void InitializeFromDefault(Inventory startingInventory)
        {
            Inventory inventory = CreateInstance<Inventory>();
            CopySlots(startingInventory.items, inventory.items);
            CopySlots(startingInventory.itemLimits, inventory.itemLimits);
            SetNewInstance(inventory);
        }

        static void CopySlots(List<SlotInfo> from, List<SlotInfo> to)
        {
            if (from == null)
                return;
            foreach (SlotInfo slot in from.Where(x => x.item != null))
            {
                to.Add(new SlotInfo() { item = slot.item, amount = slot.amount });
            }
        }

        public int GetItemCount(Item item)
        {
            if (item == null)
                return 0;
            SlotInfo slot = items.Find(x => x.item == item);
            return slot == null ? 0 : slot.amount;
        }

        public bool TryAddItem(Item item)
        {
            return TryAddItems(item, 1);
        }

        public bool TryAddItems(Item item, int amount)
        {
            if (item == null || amount < 0 || !HasRoom(item, amount))
                return false;
            AddCount(item, amount);
            return true;
        }

        /// <summary>
        /// Adds every slot, or nothing at all when any item would go past its limit.
        /// </summary>
        public bool TryAddItems(List<SlotInfo> slots)
        {
            if (slots == null)
                return false;
            List<SlotInfo> valid = slots.Where(x => x.item != null && x.amount > 0).ToList();
            foreach (var sameItem in valid.GroupBy(x => x.item))
            {
                if (!HasRoom(sameItem.Key, sameItem.Sum(x => x.amount)))
                    return false;
            }
            foreach (SlotInfo slot in valid)
            {
                AddCount(slot.item, slot.amount);
            }
            return true;
        }

        public void RemoveItems(Item item, int amount)
        {
            SlotInfo slot = items.Find(x => x.item == item);
            if (slot == null)
                return;
            slot.amount = Math.Max(0, slot.amount - amount);
            if (slot.amount == 0)
                items.Remove(slot);
        }

        public void SetItemLimit(Item item, int limit)
        {
            if (item == null)
                return;
            SlotInfo slot = itemLimits.Find(x => x.item == item);
            if (slot == null)
                itemLimits.Add(new SlotInfo() { item = item, amount = limit });
            else
                slot.amount = limit;
        }

        bool HasRoom(Item item, int amount)
        {
            SlotInfo limit = itemLimits.Find(x => x.item == item);
            return limit == null || GetItemCount(item) + amount <= limit.amount;
        }

        void AddCount(Item item, int amount)
        {
            SlotInfo slot = items.Find(x => x.item == item);
            if (slot == null)
                items.Add(new SlotInfo() { item = item, amount = amount });
            else
                slot.amount += amount;
        }

        public void AddChestUnlock(ChestData data, DateTime unlockTime)
        {
            unlockingChests.Add(new ChestUnlockInfo() { chestType = data, UnlockTime = unlockTime });
        }

        public List<ChestUnlockInfo> GetUnlockingChests()
        {
            return new List<ChestUnlockInfo>(unlockingChests);
        }

        public bool HasUnlockedChest(ChestData data)
        {
            return FindUnlocked(data) != null;
        }

        /// <summary>
        /// Removes one unlocked record of this chest type together with one of its chest items, so
        /// an opened chest is gone.
        /// </summary>
        public void RemoveUnlockedChest(ChestData data)
        {
            ChestUnlockInfo info = FindUnlocked(data);
            if (info == null)
                return;
            unlockingChests.Remove(info);
            RemoveItems(data.chestItem, 1);
        }

        ChestUnlockInfo FindUnlocked(ChestData data)
        {
            return unlockingChests.Find(x => x.chestType == data && x.UnlockTime <= DateTime.Now);
        }

        public void SaveToJSON()
        {
            JSONObject root = new JSONObject();
            root.Add("items", SlotsToJSON(items));
            root.Add("itemLimits", SlotsToJSON(itemLimits));

            JSONArray chests = new JSONArray();
            foreach (ChestUnlockInfo info in unlockingChests.Where(x => x.chestType != null))
            {
                JSONObject chest = new JSONObject();
                chest.Add("chestType", info.chestType.name);
                chest.Add("unlockTime", info.UnlockTime.ToString("o", CultureInfo.InvariantCulture));
                chests.Add(chest);
            }
            root.Add("unlockingChests", chests);

            Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
            File.WriteAllText(SavePath, root.ToString());
            PlayerPrefs.SetInt(VERSION_KEY, VERSION);
            PlayerPrefs.Save();

            if (OnSave != null)
                OnSave();
        }

        public static void LoadFromJSON()
        {
            JSONNode root = JSON.Parse(File.ReadAllText(SavePath));
            Inventory inventory = CreateInstance<Inventory>();
            SlotsFromJSON(root["items"], inventory.items);
            SlotsFromJSON(root["itemLimits"], inventory.itemLimits);

            // Chest types are saved by name; a type no longer in the game is dropped.
            ChestData[] chestTypes = Resources.LoadAll<ChestData>("chests");
            JSONNode chests = root["unlockingChests"];
            for (int i = 0; i < chests.Count; i++)
            {
                ChestData chestType = chestTypes.FirstOrDefault(x => x.name == chests[i]["chestType"].Value);
                if (chestType == null)
                    continue;
                DateTime unlockTime = DateTime.Parse(chests[i]["unlockTime"].Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                inventory.AddChestUnlock(chestType, unlockTime);
            }

            SetNewInstance(inventory);
        }

        static JSONObject SlotsToJSON(List<SlotInfo> slots)
        {
            JSONObject node = new JSONObject();
            foreach (SlotInfo slot in slots.Where(x => x.item != null))
            {
                node.Add(slot.item.name, slot.amount);
            }
            return node;
        }

        // Items are saved by name and found again in AllItems; unknown names are dropped.
        static void SlotsFromJSON(JSONNode node, List<SlotInfo> slots)
        {
            foreach (KeyValuePair<string, JSONNode> pair in node)
            {
                Item item = AllItems.Instance.items.FirstOrDefault(x => x.name == pair.Key);
                if (item != null)
                    slots.Add(new SlotInfo() { item = item, amount = pair.Value.AsInt });
            }
        }
    }
}

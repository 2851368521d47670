/*
 * Keeps the chosen cosmetic for each equipment slot, plus the chosen gender, in one persistent
 * singleton backed by PlayerPrefs. Awake keeps the first instance alive across scenes and destroys
 * later copies. Init loads stored indices and builds a slot-to-sprites table; hair is left out of
 * it because hair sprites depend on gender. SetSlotIndex and SetGender fire OnEquipmentChange and
 * then write every slot back. Unlock checks and random locked picks match inventory items whose
 * names are a lowercase slot name followed by an index.
 */
using System.Collections.Generic;
using System.Linq;
using Monetisation;
using UnityEngine;

public class EquipmentManager : MonoBehaviour {
    public static EquipmentManager instance;

    public enum Gender {MALE, FEMALE};

    static string SLOT_HAIR = "DD_Slot_Hair";
    static string SLOT_BODY = "DD_Slot_Body";
    static string SLOT_HANDS = "DD_Slot_Hands";
    static string SLOT_LEGS = "DD_Slot_Legs";
    static string SLOT_FEET = "DD_Slot_Feet";
    static string SLOT_WEAPON = "DD_Slot_Weapon";
    static string SLOT_GENDER = "DD_Slot_Gender";

    public Sprite[] hairIconsMale;
    public Sprite[] hairIconsFemale;
    public Sprite[] bodyIcons;
    public Sprite[] handsIcons;
    public Sprite[] legsIcons;
    public Sprite[] feetIcons;
    public Sprite[] weaponIcons;

    /// <summary>
    /// Maps each slot to the selected sprite index within that slot's icon array.
    /// </summary>
    public Dictionary<EquipmentSlot, int> currentAppearance;

    /// <summary>
    /// Holds the non-hair slots; hair sprites come from the two gender arrays instead.
    /// </summary>
    public Dictionary<EquipmentSlot, Sprite[]> icons;

    private Gender currentGender;

    public System.Action OnEquipmentChange;

    void Awake() {
        if (instance) {
            Destroy(gameObject);
        } else {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Init();
        }
    }

    private void Init() {
        currentAppearance = new Dictionary<EquipmentSlot, int>();

        // Load from memory, otherwise add
        if (PlayerPrefs.GetInt(SLOT_HAIR) >= 0) {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a first launch also takes this
            // branch and loads index 0 everywhere, with gender 0, which is MALE. The reset branch
            // runs only when a negative hair index is stored.
            currentAppearance.Add(EquipmentSlot.HAIR, PlayerPrefs.GetInt(SLOT_HAIR));
            currentAppearance.Add(EquipmentSlot.BODY, PlayerPrefs.GetInt(SLOT_BODY));
            currentAppearance.Add(EquipmentSlot.HANDS, PlayerPrefs.GetInt(SLOT_HANDS));
            currentAppearance.Add(EquipmentSlot.PANTS, PlayerPrefs.GetInt(SLOT_LEGS));
            currentAppearance.Add(EquipmentSlot.BOOTS, PlayerPrefs.GetInt(SLOT_FEET));
            currentAppearance.Add(EquipmentSlot.WEAPON, PlayerPrefs.GetInt(SLOT_WEAPON));
            currentGender = (Gender)PlayerPrefs.GetInt(SLOT_GENDER);
        } else {
            // Gives every slot declared in EquipmentSlot the default index 0, then saves at once.
            foreach (EquipmentSlot slot in System.Enum.GetValues(typeof(EquipmentSlot))) {
                currentAppearance.Add(slot, 0);
            }
            currentGender = Gender.MALE;
            SaveSlots();
        }

        // Build icons
        icons = new Dictionary<EquipmentSlot, Sprite[]>();
        icons.Add(EquipmentSlot.BODY, bodyIcons);
        icons.Add(EquipmentSlot.BOOTS, feetIcons);
        icons.Add(EquipmentSlot.HANDS, handsIcons);
        icons.Add(EquipmentSlot.PANTS, legsIcons);
        icons.Add(EquipmentSlot.WEAPON, weaponIcons);
    }

    public int GetSlotIndex(EquipmentSlot slot) {
        // Throws KeyNotFoundException for a slot that was never added to currentAppearance.
        return currentAppearance[slot];
    }

    public void SetSlotIndex(EquipmentSlot slot, int index) {
        currentAppearance[slot] = index;

        // Listeners run before saving, so they already see the new index.
        if (OnEquipmentChange != null) { OnEquipmentChange(); }

        SaveSlots();
    }

    public Dictionary<EquipmentSlot, int> GetCurrentAppearance() {
        return currentAppearance;
    }

    public void SetGender(Gender gender) {
        currentGender = gender;

        if (OnEquipmentChange != null) { OnEquipmentChange(); }
        
        SaveSlots();
    }
    
    public Gender GetGender() {
        return currentGender;
    }

    public Sprite[] GetIcons(EquipmentSlot slot) {
        if (slot == EquipmentSlot.HAIR) {
            // Hair uses the array for the current gender, so switching gender keeps the index but
            // changes the sprite.
            return currentGender == Gender.MALE ? hairIconsMale : hairIconsFemale;
        } else {
            return icons[slot];
        }
    }

    public Sprite GetCurrentIcon(EquipmentSlot slot) {
        if (slot == EquipmentSlot.HAIR) {
            return currentGender == Gender.MALE ? hairIconsMale[GetSlotIndex(slot)] : hairIconsFemale[GetSlotIndex(slot)];
        } else {
            // The stored index must lie within the slot's sprite array, or this throws
            // IndexOutOfRangeException.
            return icons[slot][GetSlotIndex(slot)];
        }
    }

    /// <summary>
    /// Takes the first slot, in enum order, whose lowercase name appears in the item name, then
    /// parses the characters after that name's length. For example, "body3" matches BODY,
    /// Substring(4) gives "3", and bodyIcons[3] is returned. Returns null when no slot name
    /// matches.
    /// </summary>
    public Sprite GetIcon(Item item) {
        foreach (EquipmentSlot slot in System.Enum.GetValues(typeof(EquipmentSlot))) {
            if (item.name.Contains(slot.ToString().ToLower())) {
                return icons[slot][int.Parse(item.name.Substring(slot.ToString().Length))];
            }
        }

        return null;
    }

    public bool GetCosmeticIsUnlocked(EquipmentSlot slot, int index) {
        // Hair and the default index 0 need no item. Any other cosmetic counts as unlocked only
        // when an item named like "pants2" exists and the inventory holds at least one.
        if (slot == EquipmentSlot.HAIR || index == 0) {
            return true;
        }

        Item item = AllItems.Instance.items.FirstOrDefault(x => x.name == slot.ToString().ToLower() + index.ToString());

        return item != null && Inventory.Instance.GetItemCount(item) > 0;
    }

    /// <summary>
    /// PANTS and BOOTS are stored under the legs and feet keys; Init reads them back with the same
    /// pairing.
    /// </summary>
    private void SaveSlots() {
        PlayerPrefs.SetInt(SLOT_HAIR, GetSlotIndex(EquipmentSlot.HAIR));
        PlayerPrefs.SetInt(SLOT_BODY, GetSlotIndex(EquipmentSlot.BODY));
        PlayerPrefs.SetInt(SLOT_HANDS, GetSlotIndex(EquipmentSlot.HANDS));
        PlayerPrefs.SetInt(SLOT_LEGS, GetSlotIndex(EquipmentSlot.PANTS));
        PlayerPrefs.SetInt(SLOT_FEET, GetSlotIndex(EquipmentSlot.BOOTS));
        PlayerPrefs.SetInt(SLOT_WEAPON, GetSlotIndex(EquipmentSlot.WEAPON));
        PlayerPrefs.SetInt(SLOT_GENDER, (int)currentGender);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Collects the cosmetic items the inventory holds none of (those containing any lowercase slot
    /// name) and picks one uniformly. Random.Range with int bounds excludes the upper bound, so the
    /// index stays valid. Returns null when nothing is locked.
    /// </summary>
    public Item GetRandomLockedCosmetic() {
        List<Item> availableItems = new List<Item>();

        foreach (Item item in AllItems.Instance.items.Where(x => Inventory.Instance.GetItemCount(x) == 0)) {
            foreach (EquipmentSlot slot in System.Enum.GetValues(typeof(EquipmentSlot))) {
                if (item.name.Contains(slot.ToString().ToLower())) {
                    availableItems.Add(item);
                    // Stops an item from being added again for a second matching slot name.
                    break;
                }
            }
        }

        if (availableItems.Count > 0) {
            return availableItems[Random.Range(0, availableItems.Count)];
        } else {
            return null;
        }
    }
}

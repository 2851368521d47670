/*
 * Sets up persistent game data once at launch. Start keeps the first instance across scenes and
 * destroys later copies. It then gathers the sibling balancing and prefs components, loads every
 * Ability under Resources/abilities, and loads or creates the inventory and save data. Last, it
 * initialises the Facebook SDK and runs ActivateFacebook 0.1 s later.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using Monetisation;
using Facebook.Unity;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [HideInInspector]
    public GeneralBalancing balancing;

    [HideInInspector]
    public PlayerPrefsManager playerPrefs;

    public Inventory startingInventory;
    public SaveData startingSaveData;

    [HideInInspector]
    public Ability[] abilities;

    public string[] startingItems;


    public string InventoryPath {
       get {
           return Path.Combine(Application.persistentDataPath, "inventory.json");
       } 
    }
	// Use this for initialization
	void Start ()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        balancing = GetComponent<GeneralBalancing>();
        playerPrefs = GetComponent<PlayerPrefsManager>();
        abilities = Resources.LoadAll<Ability>("abilities");

        LoadJSON();


        FB.Init();
        // Invoke finds the method by its name string, so renaming ActivateFacebook stops it
        // running without a compile error.
        Invoke("ActivateFacebook", 0.1f);
    }

    public void ActivateFacebook() {
        FB.ActivateApp();
        FB.LogAppEvent("fb_mobile_activate_app");
    }

    public void LoadJSON() {
        Debug.Log("Loading JSON for Inventory and SaveData");

        // Inventory
        if (Inventory.IsCurrentVersion() && File.Exists(Inventory.SavePath)) {
            Debug.Log("--Found exisiting inventory file");
            Inventory.LoadFromJSON();
        } else {
            Debug.Log("--Couldn't find existing inventory file");
            // Fresh start for inventory, we'll add chests
            Inventory newInventory = ScriptableObject.CreateInstance<Inventory>();
            foreach (string itemName in startingItems) {
                Item item = AllItems.Instance.items.FirstOrDefault(x => x.name == itemName);

                // Unity's object truth test skips names that matched no item.
                if (item) {
                    newInventory.TryAddItems(item, 1);
                }
            }

            Item chest = AllItems.Instance.items.FirstOrDefault(x => x.name == "basicchest");
            newInventory.SetItemLimit(chest, 4);
            
            Inventory.SetNewInstance(newInventory);
        }

        // Save Data
        if (SaveData.IsCurrentVersion() && File.Exists(SaveData.SavePath)) {
            Debug.Log("--Found existing save file");
            SaveData.LoadFromJSON();
        } else {
            Debug.Log("--Couldn't find existing save file");
            SaveData.Initialize(startingSaveData);
        }
                
        // Save back down for good measure
        Inventory.Instance.SaveToJSON();
        // Writes both back, so loaded or freshly built state is on disk after every launch.
        SaveData.Instance.SaveToJSON();
    }
}

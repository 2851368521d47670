/*
 * Resets all progress when the popup button is clicked. It destroys the save and inventory
 * singletons, rebuilds both from the starting data, clears the nickname, refreshes its display and
 * saves.
 */
using Monetisation;
using UnityEngine;

public class DataDelete : MonoBehaviour {
  void Awake() {
    Popup.button.onClick.AddListener(DeleteData);
  }

  public void DeleteData() {
    Popup.Hide(false);
    DestroyImmediate(SaveData.Instance);
    DestroyImmediate(Inventory.Instance);
    SaveData.Initialize(GameManager.instance.startingSaveData);
    Inventory.InitializeFromDefault(GameManager.instance.startingInventory);
    PlayerPrefs.SetString("user_nickname", string.Empty);
    FindObjectOfType<Nickname>().UpdateName();
    SaveData.Instance.SaveToJSON();
    Inventory.Instance.SaveToJSON();
  }
}

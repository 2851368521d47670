/*
 * Rebuilds the chest slots when the object is enabled and after every inventory save. Each owned
 * chest item becomes a Chest on a button, in chestTypes order. A chest takes its timing from a
 * matching unlocking record, and that record is then consumed. The first leftover button becomes
 * the buy button and the rest show empty.
 */
using System.Collections.Generic;
using Monetisation;
using UnityEngine;

public class ChestUI : MonoBehaviour {
  public ChestData[] chestTypes;
  public ChestButton[] chestButtons;
  public ChestOpening chestOpening;

  void OnEnable() {
    Refresh();
    Inventory.Instance.OnSave += Refresh;
  }

  void OnDisable() {
    Inventory.Instance.OnSave -= Refresh;
  }

  void Refresh() {
    Debug.Log("Refresh Chest UI");
    var unlocking = Inventory.Instance.GetUnlockingChests();
    var index = 0;
    foreach (var chestData in chestTypes) {
      for (var i = 0; i < Inventory.Instance.GetItemCount(chestData.chestItem); i++) {
        var chest = new Chest(chestData);
        if (chest != null) {
          var unlockInfo = unlocking.Find(x => x.chestType == chestData);
          if (unlockInfo != null) {
            // Removing the record stops two chests of one type from sharing it. With one record
            // and two owned chests, only the first counts down.
            unlocking.Remove(unlockInfo);
            chest.unlockTime = unlockInfo.UnlockTime;
            chest.unlocking = true;
          }

          chestButtons[index].Setup(chest, chestOpening);
          index++;
        }
      }
    }

    var buyMode = true;
    for (; index < chestButtons.Length; index++) {
      chestButtons[index].Setup(buyMode);
      buyMode = false;
    }
  }
}

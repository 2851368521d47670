/*
 * Drives one chest slot on the menu. Setup(chest, opening) draws an empty, locked, counting-down
 * or ready-to-open state, and Setup(true) turns the slot into a purchase button for another chest.
 * Update ticks the countdown label and, in buy mode, tints the slot by whether the inventory holds
 * enough of chestCurrency. ButtonPressed routes a press to buying, starting an unlock or opening,
 * and each of these saves the inventory when it acts. The chest reference, buyMode and showTimer
 * are the state that Update and ButtonPressed read, so a Setup call has to come first.
 */
using System;
using Monetisation;
using UnityEngine;
using UnityEngine.UI;

public class ChestButton : MonoBehaviour {
  [Header("Sprites")] public Sprite lockedChest;
  public Sprite unlockedChest;
  public Sprite activeButton;
  public Sprite inactiveButton;
  [Header("UI Elements")] public Image chestImage;
  public Image bgImage;
  public GameObject emptyLabel;
  public GameObject[] buyObjects;
  public Text label;
  public Button button;
  [Header("Buying Mode")] public Text chestCostLabel;
  public Text chestBuyLabel;
  public Image goldImage;
  public Item chestCurrency;
  public Item chestType;
  public int chestCurrencyAmount;
  public TutorialOverlayUI tutorialOverlayUi;
  /// <summary>
  /// True only after Setup(true). It makes Update recolour by affordability and makes ButtonPressed
  /// spend currency instead of acting on a chest.
  /// </summary>
  bool buyMode;
  Chest chest;
  ChestOpening chestOpening;
  /// <summary>
  /// Set while a chest counts down, so that Update refreshes the label each frame until the unlock
  /// time passes.
  /// </summary>
  bool showTimer;

  public void Setup(Chest chest, ChestOpening chestOpening) {
    // Both flags are reset first, so a button reused from buy mode or from a countdown stops its
    // Update work before the new state is drawn. The colour reset undoes the grey tint that buy
    // mode applies.
    buyMode = false;
    showTimer = false;
    this.chest = chest;
    this.chestOpening = chestOpening;
    chestImage.color = Color.white;
    // The buy-mode extras are hidden for every chest state. Only Setup(true) shows them.
    foreach (var buyObject in buyObjects) {
      buyObject.SetActive(false);
    }
    if (chest == null) {
      ShowNoChest();
      return;
    }

    // An unlocking chest whose time has already passed goes straight to the OPEN state, for
    // example when the unlock finished while the menu was closed.
    if (chest.unlocking) {
      if (chest.unlockTime <= DateTime.Now) {
        ShowUnlocked();
      } else {
        ShowUnlocking();
      }
    } else {
      // The main-menu tutorial fires once, only when the currency count covers the chest cost and
      // the tutorial is unseen. The flag is saved before the overlay shows, so it does not repeat.
      if (Inventory.Instance.GetItemCount(chestCurrency) >= chestCurrencyAmount &&
          !SaveData.Instance.seenTutorialMainMenu) {
        SaveData.Instance.seenTutorialMainMenu = true;
        SaveData.Instance.SaveToJSON();
        tutorialOverlayUi.Display(TutorialOverlayUI.GameArea.MAIN_MENU, null);
      }

      ShowLocked();
    }
  }

  /// <summary>
  /// With true, the slot shows the purchase variant with its cost. With false it calls Setup(null,
  /// null), which clears the chest reference and draws the empty slot.
  /// </summary>
  public void Setup(bool buyMode) {
    this.buyMode = buyMode;
    if (buyMode) {
      showTimer = false;
      foreach (var buyObject in buyObjects) {
        buyObject.SetActive(true);
      }

      chestImage.enabled = true;
      chestImage.sprite = lockedChest;
      button.gameObject.SetActive(true);
      label.text = string.Empty;
      emptyLabel.SetActive(false);
      chestCostLabel.text = chestCurrencyAmount.ToString();
    } else {
      Setup(null, null);
    }
  }

  void ShowNoChest() {
    chestImage.enabled = false;
    button.gameObject.SetActive(false);
    bgImage.sprite = inactiveButton;
    bgImage.color = new Color(1f, 1f, 1f, 0.5f);
    emptyLabel.SetActive(true);
  }

  void ShowLocked() {
    chestImage.enabled = true;
    chestImage.sprite = lockedChest;
    label.text = "UNLOCK";
    bgImage.sprite = activeButton;
    bgImage.color = new Color(1f, 1f, 1f, 1f);
    button.gameObject.SetActive(true);
    emptyLabel.SetActive(false);
  }

  void ShowUnlocking() {
    if (chestImage == null) {
      Debug.Log("Chest image is null");
    }

    chestImage.enabled = true;
    chestImage.sprite = lockedChest;
    // Example: 2 h 30 min remaining shows "2 hours".
    label.text = CreateTimeLabel(chest.unlockTime - DateTime.Now);
    showTimer = true;
    bgImage.sprite = inactiveButton;
    bgImage.color = new Color(1f, 1f, 1f, 1f);
    button.gameObject.SetActive(true);
    emptyLabel.SetActive(false);
  }

  void ShowUnlocked() {
    showTimer = false;
    chestImage.enabled = true;
    chestImage.sprite = unlockedChest;
    bgImage.sprite = activeButton;
    bgImage.color = new Color(1f, 1f, 1f, 1f);
    label.text = "OPEN";
    button.gameObject.SetActive(true);
    emptyLabel.SetActive(false);
  }

  /// <summary>
  /// Reports only the largest nonzero unit, truncated. For example, 3 days 5 h reads "3 days", and
  /// 4 min 50 s reads "4 mins".
  /// </summary>
  static string CreateTimeLabel(TimeSpan time) {
    if (time.Days > 0) {
      return string.Format("{0} days", time.Days);
    }

    if (time.Hours > 0) {
      return string.Format("{0} hours", time.Hours);
    }

    if (time.Minutes > 0) {
      return string.Format("{0} mins", time.Minutes);
    }

    return string.Format("{0} secs", time.Seconds);
  }

  void Update() {
    if (showTimer) {
      // ShowUnlocked clears showTimer, so this switch to OPEN happens once.
      if (chest.unlockTime <= DateTime.Now) {
        ShowUnlocked();
      } else {
        label.text = CreateTimeLabel(chest.unlockTime - DateTime.Now);
      }
    }

    // Affordability is rechecked every frame, so the slot greys out, with a half-transparent
    // background, as soon as the currency count drops below chestCurrencyAmount.
    if (buyMode) {
      var hasEnough = Inventory.Instance.GetItemCount(chestCurrency) >= chestCurrencyAmount;
      bgImage.sprite = hasEnough ? activeButton : inactiveButton;
      chestImage.color = hasEnough ? Color.white : Color.grey;
      chestBuyLabel.color = hasEnough ? Color.white : Color.grey;
      chestCostLabel.color = hasEnough ? Color.white : Color.grey;
      goldImage.color = hasEnough ? Color.white : Color.grey;
      bgImage.color = hasEnough ? Color.white : new Color(1, 1, 1, 0.5f);
    }
  }

  public void ButtonPressed() {
    // A press that ends a scroll drag in the title menu is ignored.
    if (TitleContentMenu.isDragging) {
      return;
    }

    if (buyMode) {
      // Currency is spent only when the count still covers the cost; otherwise the press does
      // nothing. One chestType item is added and the inventory is saved.
      if (Inventory.Instance.GetItemCount(chestCurrency) >= chestCurrencyAmount) {
        AudioManager.instance.Play("SFX_GUI_Generic_BuySelect_01");
        Inventory.Instance.RemoveItems(chestCurrency, chestCurrencyAmount);
        Inventory.Instance.TryAddItem(chestType);
        Inventory.Instance.SaveToJSON();
      }
    } else {
      if (chest == null) return;
      // A chest that is still counting down ignores presses. Only a finished chest opens.
      if (chest.unlocking) {
        if (chest.unlockTime <= DateTime.Now) {
          OpenChest();
        }
      } else {
        AudioManager.instance.Play("SFX_GUI_Generic_Unlock_01");
        UnlockChest();
      }
    }
  }

  /// <summary>
  /// The order is: start the unlock on the chest, redraw as a countdown, then save so the unlock
  /// state is written.
  /// </summary>
  void UnlockChest() {
    chest.StartUnlock();
    ShowUnlocking();
    Inventory.Instance.SaveToJSON();
  }

  /// <summary>
  /// Turns on the reveal panel and hands it the opened items, grants the same items to the
  /// inventory, then saves both SaveData and Inventory.
  /// </summary>
  void OpenChest() {
    var chestItems = chest.Open();
    chestOpening.gameObject.SetActive(true);
    chestOpening.Setup(chestItems);
    Inventory.Instance.TryAddItems(chestItems);
    SaveData.Instance.SaveToJSON();
    Inventory.Instance.SaveToJSON();
  }
}

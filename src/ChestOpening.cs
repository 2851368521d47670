/*
 * Shows the reward reveal for an opened chest. Setup folds the slot list into per-ability totals,
 * registers first-time abilities at level 1 in SaveData, and fills one ability pane per distinct
 * ability, in order. The remaining panes are hidden, and the first of them shows the icon of the
 * first non-ability item. The entry animation is triggered a tenth of a second later through
 * Invoke.
 */
using System.Collections.Generic;
using System.Linq;
using Monetisation;
using UnityEngine;
using UnityEngine.UI;

public class ChestOpening : MonoBehaviour {
  public AbilityPane[] abilityPanes;

  public Image[] cosmetics;

  public Text[] abilityNotification;
  public Text[] abilityAmounts;
  public Animator animator;

  Ability[] abilities;

  public void Setup(List<SlotInfo> chestContents) {
    Sprite cosmeticSprite = null;

    foreach (var c in cosmetics)
      c.gameObject.SetActive(false);

    // Several slots for the same ability add up. For example, slots of 1 and 2 become one entry
    // worth 3.
    var abilitiesGained = new Dictionary<Ability, int>();
    foreach (var chestContent in chestContents) {
      var ability = GameManager.instance.abilities.FirstOrDefault(x => x.chestItem == chestContent.item);
      if (ability != null) {
        if (!abilitiesGained.ContainsKey(ability))
          abilitiesGained.Add(ability, chestContent.amount);
        else
          abilitiesGained[ability] += chestContent.amount;
      } else {
        // Only the first non-ability item keeps its icon; later ones are not shown.
        if (cosmeticSprite == null)
          cosmeticSprite = EquipmentManager.instance.GetIcon(chestContent.item);
      }
    }

    int i = 0;
    foreach (var keyValuePair in abilitiesGained) {
      bool newAbility = false;
      // An ability missing from abilityLevels was never owned. It is written into SaveData at
      // level 1 here and labelled NEW!.
      if (!SaveData.Instance.abilityLevels.ContainsKey(keyValuePair.Key.internalname)) {
        Debug.Log("Adding new skill");
        SaveData.Instance.abilityLevels.Add(keyValuePair.Key.internalname, 1);
        newAbility = true;
      }

      abilityPanes[i].gameObject.SetActive(true);
      if (newAbility) {
        abilityNotification[i].text = "NEW!";
      } else {
        // Example: progress 3, bracket 5 and 2 gained gives 5 >= 5, so the label reads UPGRADE!.
        var progressAfter = keyValuePair.Key.LevelProgress + keyValuePair.Value;
        var levelUp = progressAfter >= keyValuePair.Key.LevelBracket;
        abilityNotification[i].text = levelUp ? "UPGRADE!" : string.Empty;
      }

      abilityPanes[i].SetupChest(keyValuePair.Key, newAbility);
      // A count of 1 shows no multiplier; a count of 3 shows "x3".
      abilityAmounts[i].text = keyValuePair.Value > 1 ? string.Format("x{0}", keyValuePair.Value) : string.Empty;
      i++;
    }

    // Continues from the first unused pane index. The cosmetic sprite is nulled after it is
    // placed, so it appears in one slot only.
    for (; i < abilityPanes.Length; i++) {
      abilityPanes[i].gameObject.SetActive(false);
      if (cosmeticSprite != null) {
        cosmetics[i].sprite = cosmeticSprite;
        cosmetics[i].gameObject.SetActive(true);
        cosmeticSprite = null;
      }

      abilityAmounts[i].text = string.Empty;
    }

    // Invoke finds the method by its name string, so renaming StartAnimator breaks this call.
    Invoke("StartAnimator", 0.1f);
  }

  public void StartAnimator() {
    animator.SetTrigger("start");
  }
}

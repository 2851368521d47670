/*
 * Describes one card: its display data, its effect for each level, and its upgrade progress stored
 * in the save data. The level comes from SaveData.abilityLevels, keyed by internalname. That level
 * indexes the effects array and both cost curves, so each of them needs an entry for every
 * reachable level. Upgrading spends chest items and the "upgradecurrency" item from the Inventory,
 * then saves both stores. Triggering plays the sound and runs the effect for the current level.
 * Effects call GetAllTargets to turn the target kinds into Characters, relative to the triggering
 * player and its opponent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Monetisation;

[CreateAssetMenu()]
public class Ability : ScriptableObject
{
    public string internalname;
    public string title;
    public string descTemplate;
    public string upgradeTemplate;
    public Sprite icon;
    public int cost;
    public AbilityTarget[] targets;
    public AbilityEffect[] effects;

    public Curve levelCurve;
    public Curve upgradeCostCurve;

    public Item chestItem;

    public string soundName;

    private Item goldItem;

    public bool toolTipShown = false;

    public string desc
    {
        get
        {
            // The index is clamped at zero, so levels 0 and 1 both show effects[0], and level 3
            // shows effects[2].
            return effects[Math.Max(0, Level - 1)].FormatDesc(descTemplate);
        }
    }

    public int Level
    {
        get
        {
            return SaveData.Instance.abilityLevels.ContainsKey(internalname) ? SaveData.Instance.abilityLevels[internalname] : 0;
        }
    }

    public int LevelProgress
    {
        get
        {
            return Inventory.Instance.GetItemCount(chestItem);
        }
    }

    public int LevelBracket
    {
        get
        {
            // Chest items needed for the next upgrade, read at the current level, so a level 0
            // card reads values[0].
            return levelCurve.values[Level];
        }
    }

    public int UpgradeCost
    {
        get
        {
            // Gold needed for the next upgrade, using the same Level index as LevelBracket.
            return upgradeCostCurve.values[Level];
        }
    }

    public bool CanUpgrade()
    {
        // The gold item is looked up by name once and cached. Upgrade relies on this call having
        // set goldItem before it removes gold.
        if (!goldItem)
        {
            goldItem = AllItems.Instance.items.FirstOrDefault(x => x.name == "upgradecurrency");
        }

        // Both totals must be met. For example, 5 chest items against a bracket of 5 but 90 gold
        // against a cost of 100 returns false.
        return LevelProgress >= LevelBracket && Inventory.Instance.GetItemCount(goldItem) >= UpgradeCost;
    }

    public void Upgrade()
    {
        if (CanUpgrade())
        {
            // LevelBracket and UpgradeCost are read before the level rises, so the amounts spent
            // match what CanUpgrade checked.
            Inventory.Instance.RemoveItems(chestItem, LevelBracket);
            Inventory.Instance.RemoveItems(goldItem, UpgradeCost);

            // Level counts a missing entry as 0, so the first upgrade saves level 1.
            SaveData.Instance.abilityLevels[internalname] = Level + 1;
            SaveData.Instance.SaveToJSON();
            Inventory.Instance.SaveToJSON();
        }
    }

    public string NextUpgradeDesc
    {
        get
        {
            // Pairs the next level's effect, effects[Level], with the current one, effects[Level -
            // 1], so the text can show the gain.
            return effects[Level].FormatUpgradeDesc(upgradeTemplate, effects[Level - 1]);
        }
    }

    protected bool CanDoEffect(Player player)
    {
        return effects[Level - 1].CanDoEffect(this, player);
    }

    protected void Effect(Player player)
    {
        // Uses the same clamped index as desc, so a level 0 card runs effects[0].
        effects[Mathf.Max(0, Level - 1)].Effect(this, player);
    }

    public void Trigger(Player player)
    {
        AudioManager.instance.Play(soundName);
        Effect(player);
    }

    public bool IsPersonal()
    {
        // True when any target kind is defined relative to the triggering player's own side.
        return targets.Contains(AbilityTarget.ME) || targets.Contains(AbilityTarget.MY_ENEMY)
            || targets.Contains(AbilityTarget.MY_ROOM);
    }

    public List<Character> GetAllTargets(Player player)
    {
        // Targets are concatenated kind by kind in array order. A Character matched by more than
        // one kind is added once per kind.
        var allTargets = new List<Character>();
        foreach (AbilityTarget target in targets)
        {
            var targetsOfKind = GetTargets(target, player);
            if (targetsOfKind.Count > 0)
            {
                allTargets.AddRange(targetsOfKind);
            }
        }
        return allTargets;
    }

    public List<Character> GetTargets(AbilityTarget target, Player player)
    {
        var targets = new List<Character>();
        // The opponent may be null. Only the THEIR_ENEMY, THEIR_ROOM and THEM cases read it, and
        // each of them checks for null first.
        Player opponent = SessionManager.instance.GetOpponent(player);
        switch (target)
        {
            case AbilityTarget.ME:
                targets.Add(player);
                break;
            case AbilityTarget.MY_ENEMY:
                if (player.GetCombatModule().GetCurrentTarget() != null)
                {
                    targets.Add(player.GetCombatModule().GetCurrentTarget());
                }
                break;
            case AbilityTarget.MY_ROOM:
                if (player.TargetsInRoom().Count > 0)
                {
                    foreach (var playerTarget in player.TargetsInRoom())
                    {
                        targets.Add(playerTarget);
                    }
                }
                break;
            case AbilityTarget.THEIR_ENEMY:
                if (opponent != null && opponent.GetCombatModule().GetCurrentTarget() != null)
                {
                    targets.Add(opponent.GetCombatModule().GetCurrentTarget());
                }
                break;
            case AbilityTarget.THEIR_ROOM:
                if (opponent != null && opponent.TargetsInRoom() != null)
                {
                    foreach (var opponentTarget in opponent.TargetsInRoom())
                    {
                        targets.Add(opponentTarget);
                    }
                }
                break;
            case AbilityTarget.THEM:
                if (opponent != null)
                {
                    targets.Add(opponent);
                }
                break;
        }
        return targets;
    }
}

/*
 * Effect that deals damage to the living targets of an Ability. The base amount can first be
 * scaled by the caster's health. It can then be split evenly among the living targets before each
 * one loses it. The format methods fill the template with the amount and its gain over the
 * previous level.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "AbilityEffect/Damage")]
public class DamageAbility : AbilityEffect
{
    [SerializeField] private int damageAmount;
    [SerializeField] private bool splitBetweenTargets;
    [SerializeField] private bool scaleInverseToPlayerHealth;
    
    public override bool CanDoEffect(Ability ability, Player player)
    {
        foreach(var target in ability.GetAllTargets(player)){
            if (!target.IsDead())
            {
                return true;
            }
        }
        return false;
    }

    public override void Effect(Ability ability, Player player)
    {
        List<Character> targets = ability.GetAllTargets(player);
        // Dead targets are dropped first, so the split below divides only among Characters that
        // will take damage.
        List<Character> realTargets = targets.Where(x => !x.IsDead()).ToList();
        if(realTargets.Count == 0)
        {
            return;
        }

        int amount = damageAmount;

        if (scaleInverseToPlayerHealth)
        {
            // Scales by the casting player's missing health: at 25 of 100 health, 40 becomes 30.
            // Integer health values would make the division truncate.
            amount = (int)(amount * (1f - player.GetHealth().currentHealth / player.GetHealth().maxHealth));
        }

        if (splitBetweenTargets)
        {
            // This is integer division, so 50 split over 3 targets deals 16 to each.
            amount /= realTargets.Count;
        }

        foreach(var target in realTargets){
            if (!target.IsDead())
            {
                target.ChangeHealth(-amount, false, ability.icon.name);
            }
        }
    }

    public override string FormatDesc(string template)
    {
        return string.Format(template, WrapProperty(damageAmount.ToString()));
    }

    public override string FormatUpgradeDesc(string template, AbilityEffect lastLevel)
    {
        // The gain is the difference from the previous level's asset. For example, 30 after 25
        // gives "30" followed by a coloured "+5".
        var arg0 = damageAmount + " " + WrapProperty("+" + (damageAmount - ((DamageAbility)lastLevel).damageAmount));
        return string.Format(template, arg0).Replace("\\n", "\n");
    }
}

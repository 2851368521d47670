using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "AbilityEffect/Drain")]
public class DrainAbility : AbilityEffect
{
    //Negative damage to the conditions
    [SerializeField] private AbilityTarget[] thoseToReceiveHealth;

    [SerializeField] int amount;

    /// <summary>
    /// Returns true if at least one target from GetAllTargets is alive; an empty target list gives
    /// false.
    /// </summary>
    public override bool CanDoEffect(Ability ability, Player player)
    {
        var targets = ability.GetAllTargets(player);
        foreach (var target in targets)
            if (!target.IsDead())
                return true;
        return false;
    }

    public override void Effect(Ability ability, Player player)
    {
        // Example: amount 30 against targets with 10 and 50 health drains 10 + 30 = 40; split over
        // 3 healers that is 40 / 3 = 13 each, and the remainder is dropped.
        int totalDrained = 0;

        var targetsToDamage = ability.GetAllTargets(player);
        if (targetsToDamage.Count == 0)
            return;

        var targetsToHeal = new List<Character>();
        foreach (var t in thoseToReceiveHealth)
        {
            var targets = ability.GetTargets(t, player);
            if(targets.Count>0)
                targetsToHeal.AddRange(targets);
        }

        // With no one to heal, the method returns before the damage loop, so no damage is dealt
        // either.
        if (targetsToHeal.Count == 0)
            return;

        //Deal the damage to the enemies
        foreach (var target in targetsToDamage)
        {
            if(!target.IsDead())
            {
                //Find how much 'health' we can actually take (the damage might snap to 0 if its overkill so it might not be realized as a value of 'amount')
                totalDrained += Math.Min((int)target.GetHealth().currentHealth, amount);

                target.ChangeHealth(-amount, false, ability.icon.name);
            }
        }

        //We split it between all those who can receive heals
        totalDrained /= targetsToHeal.Count;

        //Give them the healing
        foreach (var target in targetsToHeal)
        {
            if (!target.IsDead())
            {
                target.ChangeHealth(totalDrained, false, ability.icon.name);
            }
        }
    }

    public override string FormatDesc(string template)
    {
        return string.Format(template, WrapProperty(amount.ToString()));
    }

    public override string FormatUpgradeDesc(string template, AbilityEffect lastLevel)
    {
        // Shows the current amount plus the gain over the previous level. lastLevel must be a
        // DrainAbility, or the cast throws.
        string arg0 = amount + " " + WrapProperty("+" + (amount - ((DrainAbility)lastLevel).amount));
        string formatted = string.Format(template, arg0);
        // Turns literal backslash-n sequences in the template into real line breaks.
        return formatted.Replace("\\n", "\n");
    }
}

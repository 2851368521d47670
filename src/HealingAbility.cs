/*
 * Ability effect that restores a fixed amount of health to the ability's targets, and can share
 * that amount between them. It can run while any target is alive, skips dead targets when healing,
 * and builds its description and upgrade text from healAmount.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "AbilityEffect/Healing")]
public class HealingAbility : AbilityEffect
{
    //Positive health to the conditions
    [SerializeField] public int healAmount;
    [SerializeField] public bool splitBetweenTargets;

    public override bool CanDoEffect(Ability ability, Player player)
    {
        var targets = ability.GetAllTargets(player);
        foreach(var target in targets)
            if(!target.IsDead())
                return true; 
        return false;
    }

    public override void Effect(Ability ability, Player player)
    {
        //Get all targets
        var targets = ability.GetAllTargets(player);
        if (targets.Count == 0)
            return;

        int healingToDo = healAmount;

        // This is integer division over every target, dead ones included: 10 shared among 3
        // targets gives each one 3.
        if (splitBetweenTargets)
            healingToDo /= targets.Count;
        
        foreach (var target in targets)
        {
            if (!target.IsDead())
            {
                //And apply the healing
                target.ChangeHealth(healingToDo, false, ability.icon.name);
            }
        }
    }

    public override string FormatDesc(string template)
    {
        return string.Format(template, WrapProperty(healAmount.ToString()));
    }

    public override string FormatUpgradeDesc(string template, AbilityEffect lastLevel)
    {
        // With healAmount 15 and 10 at the last level, this gives 15 followed by a wrapped +5.
        string addString = healAmount + " " + WrapProperty("+" + (healAmount - ((HealingAbility)lastLevel).healAmount));
        string formatted = string.Format(template, addString);
        // Turns written backslash-n sequences in the template into real line breaks.
        return formatted.Replace("\\n", "\n");
    }
}

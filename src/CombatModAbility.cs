/*
 * Effect that adds timed damage and speed modifiers to every target of an Ability, labelled with
 * the ability title and icon name. CanDoEffect lets it fire while any target is alive and lacks a
 * modifier with that title. The format methods fill templates with the values and their gains over
 * the previous level.
 */
using static Combat;
using UnityEngine;

[CreateAssetMenu(menuName = "AbilityEffect/Attacking")]
public class CombatModAbility : AbilityEffect
{
    [SerializeField] private float addedDamage;
    [SerializeField] private float addedSpeed;
    [SerializeField] private float duration;
    
    public override bool CanDoEffect(Ability ability, Player player)
    {
        foreach(var target in ability.GetAllTargets(player)){
            // Keying on the title stops the ability from firing only onto targets that already
            // carry its modifier.
            if (!target.IsDead() && !target.GetCombatModule().HasMod(ability.title))
            {
                return true;
            }
        }
        return false;
    }

    public override void Effect(Ability ability, Player player)
    {
        foreach(var target in ability.GetAllTargets(player)){
            // A zero value leaves that stat alone, so one asset can change damage, speed or both.
            if (addedDamage != 0)
            {
                target.AddMod(CombatModType.DAMAGE, addedDamage, duration, ability.title, ability.icon.name);
            }
            if (addedSpeed != 0)
            {
                target.AddMod(CombatModType.SPEED, addedSpeed, duration, ability.title, ability.icon.name);
            }
        }
    }

    private int GetPercentage(float speed)
    {
        // Turns a multiplier into a percent and shows values above 1 as the increase. For example,
        // 1.5 becomes 50, while 0.8 stays 80.
        var percentage = (int)(speed * 100);
        if(percentage > 100)
        {
            percentage -= 100;
        }
        return percentage;
    }

    public override string FormatDesc(string template)
    {
        return string.Format(template, WrapProperty(addedDamage.ToString()), WrapProperty(GetPercentage(addedSpeed) + "%"), WrapProperty(duration + "s"));
    }

    public override string FormatUpgradeDesc(string template, AbilityEffect lastLevel)
    {
        var arg0 = addedDamage + " " + WrapProperty("+" + (addedDamage - ((CombatModAbility)lastLevel).addedDamage));
        var arg1 = GetPercentage(addedSpeed) + "% " + WrapProperty("+" + (GetPercentage(addedSpeed) - GetPercentage(((CombatModAbility)lastLevel).addedSpeed)) + "%");
        var arg2 = duration + "s " + WrapProperty("+" + (duration - ((CombatModAbility)lastLevel).duration) + "s");
        // Replace turns literal backslash-n sequences from the template into real line breaks.
        return string.Format(template, arg0, arg1, arg2).Replace("\\n", "\n");
    }
}

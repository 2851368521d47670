/*
 * Base for one level's behaviour of an Ability. Subclasses decide whether it can fire, apply it
 * and fill text templates, while WrapProperty colours a value with the balancing colour as
 * two-digit hex.
 */
using UnityEngine;

public abstract class AbilityEffect : ScriptableObject
{
    public string desc;

    public abstract bool CanDoEffect(Ability ability, Player player);

    public abstract void Effect(Ability ability, Player triggeringPlayer);

    public abstract string FormatDesc(string template);

    public abstract string FormatUpgradeDesc(string template, AbilityEffect lastLevel);

    public string WrapProperty(string property)
    {
        var color = (Color32)GameManager.instance.balancing.constants.abilityNumbers;
        return "<color=#" + $"{color.r:X2}{color.g:X2}{color.b:X2}" + ">" + property + "</color>";
    }
}

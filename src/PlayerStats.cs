/*
 * Balancing asset for the player: base combat stats, mana pool size and recharge, hand size,
 * ability cooldown and timing values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balancing/Player")]
public class PlayerStats : ScriptableObject
{
    public float startingHealth;

    public float movementSpeed;

    public float attackSpeed;

    public float attackDamage;

    public int maximumManaPool;
    public int startingMana;

    public float manaRechargeRate;

    public int handSize;

    /// <summary>
    /// A value of zero turns off card locking and card replacement after each use.
    /// </summary>
    public float abilityGlobalCooldown;

    public float respawnTime;

    public float waitTimeAfterEncounters;
}

/*
 * Balancing asset with an enemy's starting health, movement speed and attack values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balancing/Enemy")]
public class EnemyStats : ScriptableObject
{
    public float startingHealth;

    public float movementSpeed;

    public float attackSpeed;

    public float attackDamage;
}

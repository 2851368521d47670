/*
 * Scene component holding the player, enemy, starting loadout and constants balancing assets.
 */
using UnityEngine;

public class GeneralBalancing : MonoBehaviour
{
    public PlayerStats playerStats;

    public EnemyStats enemyStats;
    
    public AbilityLoadout startingLoadout;

    public Constants constants;
}

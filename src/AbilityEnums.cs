/*
 * Enumerations for what an ability does and which character or room it targets.
 */
using UnityEngine;

public enum AbilityEffectType
{
    HEAL,
    DAMAGE,
    FLURRY
}

public enum AbilityTarget
{
    ME,
    MY_ENEMY,
    MY_ROOM,
    THEM,
    THEIR_ENEMY,
    THEIR_ROOM
}

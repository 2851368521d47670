/*
 * Animation states that a character can be told to play or stop.
 */
using UnityEngine;

public enum AnimationAction
{
    ATTACK,
    DAMAGE,
    DIE,
    WALK,
	IDLE
}

/*
 * Match events: a player finishing, quitting or dying, and readiness to end.
 */
using UnityEngine;

public enum GameEvent
{
	PLAYER_FINISH,
	PLAYER_QUIT,
	PLAYER_DIE,
	READY_TO_END
}

/*
 * Marks where an encounter sits and where its enemies spawn.
 */
using UnityEngine;

public class EncounterPoint : MonoBehaviour {
  public Transform encounterPoint;

  public Transform[] enemyPoints;
}

/*
 * Forwards trigger entries on this collider to the Combat component on this object or a parent.
 */
using UnityEngine;

public class CombatRadius : MonoBehaviour {
  Combat combatModule;

  void Start() {
    combatModule = GetComponentInParent<Combat>();
  }

  void OnTriggerEnter(Collider other) {
    if (combatModule != null) {
      combatModule.RadiusEntered(other);
    }
  }
}

/*
 * Shows the death panel while the local player respawns. The ring fill is 1 minus progress over
 * respawn time, so 2 s of a 5 s respawn leaves 0.6.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathUI : MonoBehaviour {
  [SerializeField] Image progressRing;
  [SerializeField] GameObject deathPanel;


  void Start() {
    deathPanel.SetActive(false);
    progressRing.fillAmount = 0;
  }


  void Update() {
    if (SessionManager.instance.players != null && SessionManager.instance.players.Count > 0 &&
        SessionManager.instance.myPlayer != null && SessionManager.instance.myPlayer.isRespawning) {
      progressRing.fillAmount = 1 -
                                (SessionManager.instance.myPlayer.respawningProgress /
                                 GameManager.instance.balancing.playerStats.respawnTime);
      deathPanel.SetActive(true);
    } else {
      deathPanel.SetActive(false);
    }
  }
}

/*
 * Controls one group of enemies on the player's route. SpawnEnemies creates the group, either
 * locally or over Photon depending on whether the game is against AI. SetPlayer starts the
 * encounter once, and NextEnemy then sends living enemies toward the player and hooks itself to
 * their deaths so it runs again. When the whole group is dead, a boss encounter ends the game, and
 * any other encounter moves the player on, optionally after a balancing wait counted in
 * FixedUpdate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Encounter : MonoBehaviour {
  [HideInInspector] public bool isComplete;
  [HideInInspector] public bool bossEncounter;
  [HideInInspector] public List<Character> enemies;
  Player player;
  private bool waitBeforeMoving = false;
  private float timeWaited = 0.0f;
  bool encounterTriggered;
  /// <summary>
  /// True sends every living enemy that has not moved at once; false sends them one at a time.
  /// </summary>
  bool allMove = true;

  public void SpawnEnemies(bool isBoss, Transform[] enemyPoints) {
    bossEncounter = isBoss;
    enemies = new List<Character>();
    foreach (var point in enemyPoints) {
      enemies.Add(SpawnEnemy(point));
    }
  }

  Character SpawnEnemy(Transform point) {
    // AI games use a plain Instantiate; networked games spawn through PhotonNetwork so every
    // client sees the enemy.
    if (GameSceneManager.instance.isAIGame) {
      return Instantiate(Resources.Load<GameObject>(bossEncounter ? "prefabs/Boss" : "prefabs/Enemy"),
        point.position, point.rotation).GetComponent<Character>();
    }

    var enemy = PhotonNetwork.Instantiate(bossEncounter ? "prefabs/NetworkedBoss" : "prefabs/NetworkedEnemy",
      point.position, point.rotation, 0);
    return enemy.GetComponent<Character>();
  }

  public void SetPlayer(Player player) {
    // Starts the encounter only once, and only after the enemies have been spawned.
    if (!encounterTriggered && enemies != null) {
      encounterTriggered = true;
      this.player = player;
      NextEnemy();
    }
  }

  public void NextEnemy() {
    if (enemies == null) {
      Debug.LogError("enemies is null");
      return;
    }

    var deaths = 0;
    foreach (var target in enemies) {
      var health = target.GetHealth();
      if (health.isDead)
        deaths++;
    }

    // Whole group dead: a boss win raises PLAYER_FINISH to all clients with the player id, or ends
    // directly offline.
    if (deaths == enemies.Count) {
      Debug.Log("Encounter Complete.");
      isComplete = true;
      if (bossEncounter) {
        var eventOptions = RaiseEventOptions.Default;
        eventOptions.Receivers = ReceiverGroup.All;
        if (GameSceneManager.instance.isAIGame) {
          EndGame();
        } else {
          PhotonNetwork.RaiseEvent((byte)GameEvent.PLAYER_FINISH, player.playerId, false, eventOptions);
        }
      } else {
        // With a positive wait, moving on is deferred to FixedUpdate; otherwise the player moves
        // on immediately.
        if (GameManager.instance.balancing.playerStats.waitTimeAfterEncounters > 0) {
          waitBeforeMoving = true;
          timeWaited = 0.0f;
          Debug.Log("Countdown to next encounter, please.");
        } else {
          Debug.Log("Next Encounter, please.");
          player.SetNextEncounter();
        }
      }
    } else {
      if (allMove) {
        foreach (var target in enemies) {
          var enemy = target.GetHealth().GetComponent<Enemy>();
          // Only enemies that are not dead and not marked as moved are sent. Each one sent calls
          // NextEnemy again when it dies.
          if (!enemy.isDead && !enemy.hasMoved) {
            enemy.MoveToTarget(player.transform.position);
            target.GetHealth().OnDeath += NextEnemy;
          }
        }
      } else {
        foreach (var target in enemies) {
          var enemy = target.GetHealth().GetComponent<Enemy>();
          if (!enemy.isDead && !enemy.hasMoved) {
            enemy.MoveToTarget(player.transform.position);
            enemy.GetHealth().OnDeath += NextEnemy;
            break;
          }
        }
      }
    }
  }

  void EndGame() {
    SessionManager.instance.myPlayer.Stop();
    SessionManager.instance.theirPlayer.Stop();
    // The reward flag is true when the finishing player's id is anything other than -1.
    RewardManager.Instance.GiveVictoryReward(player.playerId != -1);
  }

  /// <summary>
  /// Accumulates fixed-step time until waitTimeAfterEncounters has elapsed. It then recounts deaths
  /// and either moves the player on or resumes NextEnemy.
  /// </summary>
  void FixedUpdate() {
    if (waitBeforeMoving) {
      timeWaited += Time.fixedDeltaTime;
      if (timeWaited >= GameManager.instance.balancing.playerStats.waitTimeAfterEncounters) {
        waitBeforeMoving = false;
        timeWaited = 0.0f;
        var deaths = 0;
        foreach (var target in enemies) {
          var health = target.GetHealth();
          if (health.isDead) deaths++;
        }

        if (deaths == enemies.Count) {
          Debug.Log("Next Encounter");
          player.SetNextEncounter();
        } else {
          Debug.Log("Found another enemy");
          NextEnemy();
        }
      }
    }
  }
}

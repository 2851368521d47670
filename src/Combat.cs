/*
 * Runs auto-attacks for a character on the client that owns it. Trigger entries forwarded by
 * CombatRadius add opposing characters to a target list. Each Update rebuilds damage and speed
 * from the base stats plus timed mods, builds up a cooldown and hits the first living target.
 * PhotonUpdate mirrors the current target, the target list and the mods to other clients as UIDs
 * and values in a fixed order. Update does nothing until SetCharacter has set a character, and the
 * base stats come from SetStartingStats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Combat : MonoBehaviour {
  public enum CombatType {
    PLAYER,
    ENEMY
  }

  /// <summary>
  /// A temporary modifier. removeTime is an absolute Time.time at which it expires.
  /// </summary>
  struct CombatMod {
    public CombatModType modType;
    public string modName;
    public float delta;
    public float removeTime;
  }

  public enum CombatModType {
    DAMAGE,
    SPEED
  }

  Character character;

  CombatType combatType;

  float damage;
  float speed;
  float currentDamage;
  float currentSpeed;

  /// <summary>
  /// Seconds accumulated toward the next hit, compared against currentSpeed, which acts as the
  /// interval between attacks.
  /// </summary>
  float cooldown;

  List<Character> targets;

  List<CombatMod> activeMods;

  Character currentTarget;

  public Action OnFindTarget;
  public Action OnAttack;

  bool canFight = true;

  void Awake() {
    targets = new List<Character>();
    activeMods = new List<CombatMod>();
  }

  public void SetCharacter(Character character) {
    this.character = character;
  }

  /// <summary>
  /// The read order must match the write order exactly: target UID (-1 for none), target count and
  /// UIDs, mod count, then type, name, delta and removeTime for each mod. UIDs that no longer
  /// resolve to a view are skipped, so the received target list can be shorter than the one sent.
  /// </summary>
  public void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info) {
    if (stream.isWriting) {
      if (currentTarget == null) {
        stream.SendNext(-1);
      } else {
        stream.SendNext(currentTarget.GetUID());
      }

      if (targets == null) {
        stream.SendNext(0);
      } else {
        stream.SendNext(targets.Count);
        for (var i = 0; i < targets.Count; i++) {
          stream.SendNext(targets[i].GetUID());
        }
      }

      stream.SendNext(activeMods.Count);
      for (var i = 0; i < activeMods.Count; i++) {
        stream.SendNext((int)activeMods[i].modType);
        stream.SendNext(activeMods[i].modName);
        stream.SendNext(activeMods[i].delta);
        stream.SendNext(activeMods[i].removeTime);
      }
    } else {
      var targetId = (int)stream.ReceiveNext();
      if (targetId != -1) {
        var targetView = PhotonView.Find(targetId);
        if (targetView != null) {
          currentTarget = targetView.GetComponent<Character>();
        }
      }

      targets.Clear();

      var numTargets = (int)stream.ReceiveNext();
      for (var i = 0; i < numTargets; i++) {
        var targetView = PhotonView.Find((int)stream.ReceiveNext());
        if (targetView != null) {
          targets.Add(targetView.GetComponent<Character>());
        }
      }

      activeMods.Clear();
      var numMods = (int)stream.ReceiveNext();
      for (var i = 0; i < numMods; i++) {
        CombatMod combatMod = new CombatMod();
        combatMod.modType = (CombatModType)(int)stream.ReceiveNext();
        combatMod.modName = (string)stream.ReceiveNext();
        combatMod.delta = (float)stream.ReceiveNext();
        combatMod.removeTime = (float)stream.ReceiveNext();
        activeMods.Add(combatMod);
      }
    }
  }

  public void SetStartingStats(CombatType combatType, float damage, float speed) {
    this.damage = damage;
    this.speed = speed;
    this.combatType = combatType;
  }

  public void ShowHoverText(string icon, string text) {
    FloatingText.Spawn(gameObject, new Vector2(0, 15), text, Color.blue,
      GameManager.instance.balancing.constants.normalFloatingText, icon);
  }

  void Update() {
    if (character != null && character.IsMine() && canFight) {
      // Effective stats are rebuilt from the base values every frame, so a mod only lasts while it
      // stays in the list.
      currentDamage = damage;
      currentSpeed = speed;

      if (activeMods.Count > 0) {
        // Iterates backwards so that removing an expired mod does not skip the next entry.
        for (var i = activeMods.Count - 1; i >= 0; i--) {
          if (activeMods[i].removeTime <= Time.time) {
            ShowHoverText(null, "- " + activeMods[i].modName);
            activeMods.Remove(activeMods[i]);
          } else {
            switch (activeMods[i].modType) {
              case CombatModType.DAMAGE: {
                currentDamage += activeMods[i].delta;
              }
                break;
              case CombatModType.SPEED: {
                // Speed mods divide the interval: a base of 2 s with delta 2 gives 1 s, and a
                // second such mod gives 0.5 s. Damage mods add, so 10 plus a delta of 5 gives 15.
                currentSpeed /= activeMods[i].delta;
              }
                break;
            }
          }
        }
      }

      // The cooldown stops growing at the interval and holds there until a target exists, so the
      // first hit after a target is found lands at once.
      if (cooldown < currentSpeed) {
        cooldown += Time.deltaTime;
      } else {
        var target = GetCurrentTarget();
        if (target != null) {
          target.ChangeHealth(-currentDamage, false, string.Empty);
          if (OnAttack != null) {
            OnAttack();
          }

          cooldown = 0;
        }
      }
    }
  }

  public void SetFightingState(bool canFight) {
    this.canFight = canFight;
  }

  /// <summary>
  /// Picks the first entry that is not dead, in entry order. If none qualifies, currentTarget is
  /// left as it was.
  /// </summary>
  void SelectTarget() {
    if (targets.Count == 0) return;
    foreach (var target in targets) {
      if (!target.GetHealth().isDead) {
        currentTarget = target;
        break;
      }
    }
  }

  public void RadiusEntered(Collider other) {
    if (character.IsMine()) {
      var targetHealth = other.gameObject.GetComponent<Health>();
      if (targetHealth == null) return;
      var enemy = other.gameObject.GetComponent<Enemy>();
      // PLAYER combat only adds objects that have an Enemy component; ENEMY combat only adds
      // objects without one.
      if ((combatType == CombatType.ENEMY && enemy == null) || (combatType == CombatType.PLAYER && enemy != null)) {
        targets.Add(targetHealth.character);
        if (OnFindTarget != null) {
          OnFindTarget();
        }
      }
    }
  }

  /// <summary>
  /// Exits come through this object's own trigger callback, while entries arrive through
  /// RadiusEntered.
  /// </summary>
  void OnTriggerExit(Collider other) {
    if (character.IsMine()) {
      var targetHealth = other.gameObject.GetComponent<Health>();
      if (targetHealth == null) return;
      targets.Remove(targetHealth.character);
    }
  }

  /// <summary>
  /// On the owner, the target is reselected on every call. Remote copies return the target last
  /// received through PhotonUpdate.
  /// </summary>
  public Character GetCurrentTarget() {
    if (character.IsMine()) {
      currentTarget = null;
      SelectTarget();
    }

    return currentTarget;
  }


  /// <summary>
  /// time is a duration in seconds from now, turned into an absolute expiry. The hover text appears
  /// immediately. HasMod matches mods by name.
  /// </summary>
  public void AddMod(CombatModType modType, float delta, float time, string modName, string iconName) {
    var combatMod = new CombatMod();
    combatMod.modType = modType;
    combatMod.delta = delta;
    combatMod.removeTime = Time.time + time;
    combatMod.modName = modName;
    ShowHoverText(iconName, modName);
    activeMods.Add(combatMod);
  }

  public bool HasMod(string modName) {
    return activeMods.FindAll(x => x.modName == modName).Count > 0;
  }
}

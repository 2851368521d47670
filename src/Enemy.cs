/*
 * Drives an enemy character that walks toward a target point, reacts to health and combat events,
 * and syncs its state over Photon. Link must run first, because Update and the event handlers call
 * through messenger. Link gives that messenger to Health and Combat, and when it reports IsMine,
 * MasterClientSetup applies stats and subscribes the handlers. In AI games Start links the enemy
 * to itself, and since IsMine here returns true, setup then runs. PhotonUpdate writes or reads
 * moveTarget and foundTarget, then lets Health and Combat stream their own state.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
public class Enemy : MonoBehaviour, Character {
    [SerializeField]
    private EnemyStats stats;
    [SerializeField]
    private CharacterAnimations anim;
    /// <summary>
    /// Receives the death and animation calls; it is this enemy itself or whatever Character was
    /// passed to Link.
    /// </summary>
    private Character messenger;

    // Character Components
    [SerializeField] private Health health;
    [SerializeField] private Combat combat;

    // Movement
    private Vector3 moveTarget;

    public bool isDead = false;
    public bool hasMoved = false;
    public bool isMoving = false;
    public bool foundTarget = false;

    void Start()
    {
        if (GameSceneManager.instance.isAIGame) {
            Link(this);
        }
    }

    /// <summary>
    /// Runs only on the owning side, so starting stats and event subscriptions are applied by
    /// whoever controls the enemy.
    /// </summary>
    private void MasterClientSetup() {
        // Set starting stats
        combat.SetStartingStats(Combat.CombatType.ENEMY, stats.attackDamage, stats.attackSpeed);
        health.SetStartingHealth(stats.startingHealth);

        // Death, attack and damage go through messenger rather than being handled here, so the
        // linked Character decides how they are shown.
        health.OnDeath += () =>
        {
            messenger.SetDeath(true);
        };

        // Movement
        moveTarget = transform.position;

        combat.OnFindTarget += () =>
        {
            foundTarget = true;
        };

        combat.OnAttack += () => {
            messenger.PlayAnimation(AnimationAction.ATTACK, true);
		};

		health.OnDamage += () =>
		{
			messenger.PlayAnimation(AnimationAction.DAMAGE, true);
		};
    }

    public void SetDeath(bool isDead)
    {
        // Only the owner turns off fighting; the death animation and sound play wherever this call
        // arrives.
        if(messenger.IsMine()) combat.SetFightingState(false);
        this.isDead = true;
        anim.PlayAnimation(AnimationAction.DIE, true);

        AudioManager.instance.Play("SFX_NPC_Monster_Death_01");
    }

    public void MoveToTarget(Vector3 target)
    {
        moveTarget = target;
        hasMoved = true;
        isMoving = true;
    }

    void Update()
    {
        // Non-owners skip movement; their moveTarget and foundTarget come from PhotonUpdate.
        if (!messenger.IsMine()) return;

        float dist = Vector3.Distance(transform.position, moveTarget);
        // Walks only while no combat target is found and the point is more than 0.01 units away.
        // For example, at movementSpeed 2 and a 0.02 s frame, MoveTowards advances 0.04 units and
        // never overshoots.
        if (!foundTarget && dist > 0.01f)
        {
            if (!isMoving)
            {
                anim.PlayAnimation(AnimationAction.WALK, true);
                isMoving = true;
            }
            transform.position = Vector3.MoveTowards(transform.position, moveTarget, stats.movementSpeed * Time.deltaTime);
            transform.LookAt(moveTarget, Vector3.up);
        }
        else
        {
            // Switches to idle once, on the first frame after movement stops or a target is found.
            if (isMoving)
            {
                isMoving = false;
                anim.PlayAnimation(AnimationAction.IDLE, true);
            }
        }
    }

    public Health GetHealth()
    {
        return health;
    }

    public Combat GetCombatModule()
    {
        return combat;
    }

    public void Link(Character messenger) {
        this.messenger = messenger;

        health.SetCharacter(messenger);
        combat.SetCharacter(messenger);

        if(messenger.IsMine())
            MasterClientSetup();
    }

    public void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writes and reads must keep the same order (x, y, z, foundTarget, then health, then
        // combat), because the stream is read back by position.
        if (stream.isWriting)
        {
            stream.SendNext(moveTarget.x);
            stream.SendNext(moveTarget.y);
            stream.SendNext(moveTarget.z);
            stream.SendNext(foundTarget);
        } else {
            moveTarget.x = (float)stream.ReceiveNext();
            moveTarget.y = (float)stream.ReceiveNext();
            moveTarget.z = (float)stream.ReceiveNext();
            foundTarget  = (bool) stream.ReceiveNext();
        }

        // Health Module
        health.PhotonUpdate(stream, info);

        // Combat Module
        combat.PhotonUpdate(stream, info);
    }

    public void ChangeHealth(float delta, bool ignoreDeath = false, string effect = "")
    {
        health.Change(delta, ignoreDeath, effect);
    }

    public void ShowHealthChange(float delta, string effect)
    {
        health.ShowHealthChange(delta, effect);
    }

    public void PlayAnimation(AnimationAction animAction, bool on)
    {
        anim.PlayAnimation(animAction, on);
    }

    /// <summary>
    /// When an enemy is its own messenger, this makes every IsMine check pass.
    /// </summary>
    public bool IsMine() {
        return true;
    }

    public void AddMod(Combat.CombatModType modType, float delta, float time, string modName, string iconName)
    {
        combat.AddMod(modType, delta, time, modName, iconName);
    }

    public void ShowCombatText(string icon, string text) {
        combat.ShowHoverText(icon, text);
    }

    public int GetUID()
    {
        return 0;
    }

    /// <summary>
    /// Reads Health's flag, not the isDead field set by SetDeath.
    /// </summary>
    public bool IsDead() {
        return health.isDead;
    }

    public Character GetActual() {
        return this;
    }

    public void SetPlayer(int playerUID) {
        // NA
    }
}

/*
 * Moves a player avatar toward its next unfinished encounter, regenerates and spends mana for
 * abilities, refreshes the mana UI and runs the death and respawn cycle. Start registers with
 * SessionManager, hooks combat and health events and loads balancing stats; Link then routes
 * health and combat through a messenger Character, and only an owned messenger gets starting stats
 * and the OnDeath handler. FixedUpdate does the per-step work: mana regeneration while in play, UI
 * refresh, the owner-side respawn timer and movement. PhotonUpdate writes or reads the replicated
 * state in one fixed order, then passes the same stream to health and combat.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Player : MonoBehaviour, Character
{
    public GameObject maleCharacter;
    public GameObject femaleCharacter;
    public Text manaText;
    public Slider manaProgress;
    public Image[] manaNodes;
    public Image respawnIcon;


    /// <summary>
    /// Set by Link and called without a null check by StartPlaying, SetDeath, Die, FixedUpdate and
    /// SpendMana, so Link must run before any of those.
    /// </summary>
    private Character messenger;

    [SerializeField]
    private Combat combat = null;
    [SerializeField]
    private Health health = null;
    
    private Encounter currentEncounter;
    /// <summary>
    /// Replicated through PhotonUpdate as a count followed by each target's UID.
    /// </summary>
    private List<Character> targetsInRoom;

    private PlayerStats stats;

    private Vector3 targetPoint;
    private bool inEncounter = false;
    private bool inPlay = false;

    public bool isRespawning = false;
    public float respawningProgress = 0f;

    public int playerId;

    /// <summary>
    /// Mana is held as a float in currentManaRegenProgress so fractional regeneration accumulates;
    /// currentMana is its truncated whole value, refreshed in FixedUpdate only while in play.
    /// </summary>
    private int currentMana;
    private float currentManaRegenProgress;

    private bool isMoving = false;

    public CharacterAnimations anim;

    private void Awake()
    {
        targetsInRoom = new List<Character>();

        targetPoint = transform.position;
    }

    private void Start()
    {
        SessionManager.instance.RegisterPlayer(this);

        combat.OnAttack += ShowAttack;
        // Hooked in Start, independent of Link, so the damage animation is wired whether or not
        // this client owns the player.
        health.OnDamage += () =>
        {
            anim.PlayAnimation(AnimationAction.DAMAGE, true);
        };

        stats = GameManager.instance.balancing.playerStats;
        currentMana = stats.startingMana;
        // Progress starts equal to the starting mana, so the first in-play step shows that whole
        // number.
        currentManaRegenProgress = currentMana;

        // In an AI game the player is its own messenger, so IsMine is true and MasterClientSetup
        // runs at once.
        if(GameSceneManager.instance.isAIGame)
        {
            Link(this);
        }
    }

    private void MasterClientSetup()
    {
        stats = GameManager.instance.balancing.playerStats;

        combat.SetStartingStats(Combat.CombatType.PLAYER, stats.attackDamage, stats.attackSpeed);

        health.SetStartingHealth(stats.startingHealth);
        // Subscribed only on the owning side, so only the owner starts the respawn timer or raises
        // PLAYER_DIE.
        health.OnDeath += Die;
    }

    public void Link(Character messenger)
    {
        this.messenger = messenger;

        health.SetCharacter(messenger);
        combat.SetCharacter(messenger);

        if (messenger.IsMine())
        {
            MasterClientSetup();
        }
    }

    public void SetPlayer(int playerUID)
    {
        playerId = playerUID;
    }

    /// <summary>
    /// True when the local Photon player's ID equals the replicated playerId; used to choose
    /// local-only sounds.
    /// </summary>
    public bool isMe { get { return PhotonNetwork.player.ID == playerId; } }

    public void ShowAttack()
    {
        messenger.PlayAnimation(AnimationAction.ATTACK, true);

        if (PhotonNetwork.player.ID == playerId)
        {
            // The int overload of Random.Range gives 1 to 3 here, so the clip is
            // SFX_Pla_Attack_01, _02 or _03, heard only by the local player.
            AudioManager.instance.Play("SFX_Pla_Attack_0" + Random.Range(1, 4));
        }
    }

    public void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info)
    {
        // The reading branch must mirror this order exactly: inPlay, playerId, respawn flag and
        // progress, the three target coordinates, then the target count and UIDs.
        if (stream.isWriting)
        {
            stream.SendNext(inPlay);
            stream.SendNext(playerId);
            stream.SendNext(isRespawning);
            stream.SendNext(respawningProgress);
            stream.SendNext(targetPoint.x);
            stream.SendNext(targetPoint.y);
            stream.SendNext(targetPoint.z);

            stream.SendNext(targetsInRoom.Count);
            foreach (Character target in targetsInRoom)
            {
                stream.SendNext(target.GetUID());
            }
        }
        else
        {
            inPlay = (bool)stream.ReceiveNext();
            playerId = (int)stream.ReceiveNext();
            isRespawning = (bool)stream.ReceiveNext();
            respawningProgress = (float)stream.ReceiveNext();
            targetPoint.x = (float)stream.ReceiveNext();
            targetPoint.y = (float)stream.ReceiveNext();
            targetPoint.z = (float)stream.ReceiveNext();

            int targetsInRoomCount = (int)stream.ReceiveNext();

            targetsInRoom.Clear();
            for (int i = 0; i < targetsInRoomCount; i++)
            {
                int targetUID = (int)stream.ReceiveNext();
                // Targets whose PhotonView cannot be found are skipped, so the rebuilt list can be
                // shorter than the sent count.
                PhotonView pv = PhotonView.Find(targetUID);
                if(pv != null)
                {
                    targetsInRoom.Add(pv.GetComponent<Character>());
                }
            }
        }

        // Health and combat use the same stream after the player's own fields, so the order of
        // these two calls is part of the format too.
        health.PhotonUpdate(stream, info);
        combat.PhotonUpdate(stream, info);
    }

    /// <summary>
    /// Picks the first unfinished encounter (owner only), then clears death through the messenger.
    /// </summary>
    public void StartPlaying()
    {
        SetNextEncounter();
        messenger.SetDeath(false);
    }

    public void SetDeath(bool isDead)
    {
        if (isDead)
        {
            AudioManager.instance.Play(isMe ? "SFX_Pla2_Death_01" : "SFX_Pla2_Death_02");
        }
        anim.PlayAnimation(AnimationAction.DIE, isDead);

        // Sound and death animation run on every client; only the owner changes the combat
        // fighting state.
        if (!messenger.IsMine()) { return; }

        combat.SetFightingState(!isDead);
    }

    private void Die()
    {
        messenger.SetDeath(true);
        
        // With a respawn time of zero or less, death is sent to all clients as PLAYER_DIE carrying
        // the player id instead of starting a respawn timer.
        if (GameManager.instance.balancing.playerStats.respawnTime > 0)
        {
            // A positive respawn time starts the timer FixedUpdate advances on the owner; with
            // respawnTime 3 and a 0.02 s fixed step, revival comes after 150 steps.
            respawningProgress = 0f;
            isRespawning = true;
        }
        else
        {
            RaiseEventOptions raiseEventOptions = RaiseEventOptions.Default;
            raiseEventOptions.Receivers = ReceiverGroup.All;

            PhotonNetwork.RaiseEvent((byte)GameEvent.PLAYER_DIE, playerId, true, raiseEventOptions);
        }
    }
    

    public void Stop()
    {
        inPlay = false;
        combat.SetFightingState(false);
    }

    private void FixedUpdate()
    {
        if (inPlay)
        {
            // Truncation: progress 2.99 gives 2 mana. Regeneration stops once the whole value
            // reaches the pool maximum, so progress can end a fraction above it, e.g. 4.995 plus
            // 0.01 gives 5.005 with a maximum of 5.
            currentMana = (int)currentManaRegenProgress;
            if (currentMana < stats.maximumManaPool)
            {
                currentManaRegenProgress += stats.manaRechargeRate * Time.fixedDeltaTime;
            }
        }

        if (manaText != null)
        {
            manaText.text = currentMana.ToString();
        }
        if (manaProgress != null)
        {
            // Fill fraction, e.g. progress 2.5 in a pool of 5 gives 0.5.
            manaProgress.value = currentManaRegenProgress / GameManager.instance.balancing.playerStats.maximumManaPool;
        }

        if (manaNodes != null)
        {
            for (int i = 0; i < manaNodes.Length; i++)
            {
                var c = manaNodes[i].color;
                // Node i is opaque once mana reaches i+1, so 3 mana lights nodes 0 to 2 and hides
                // the rest.
                c.a = currentMana >= i + 1 ? 1f : 0f;
                manaNodes[i].color = c;
            }
        }

        // Only the owner advances the timer; other clients receive isRespawning and
        // respawningProgress through PhotonUpdate.
        if (messenger.IsMine() && isRespawning)
        {
            respawningProgress += Time.fixedDeltaTime;

            if (respawningProgress >= GameManager.instance.balancing.playerStats.respawnTime)
            {
                isRespawning = false;
                respawningProgress = 0f;
                // Health is restored with ignoreDeath set before the death flag is cleared.
                messenger.ChangeHealth(GameManager.instance.balancing.playerStats.startingHealth, true);
                messenger.SetDeath(false);
            }
        }

        if (inPlay)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPoint, stats.movementSpeed * Time.fixedDeltaTime);
            // Within 0.01 units counts as arrived, and the encounter is then given this player on
            // every fixed step while it stays there.
            if (Vector3.Distance(transform.position, targetPoint) <= 0.01f)
            {
                // isMoving makes the walk animation switch only on transitions, not every step.
                if(isMoving)
                {
                    isMoving = false;
					anim.PlayAnimation(AnimationAction.WALK, false);
				}
                if (IsMine() && currentEncounter != null)
                {
                    currentEncounter.SetPlayer(this);
                }
            }
            else if (!isMoving)
            { 
                isMoving = true;
				anim.PlayAnimation(AnimationAction.WALK, true);
			}
        }
    }

    public void SetNextEncounter()
    {
        // Only the owner chooses encounters; other clients get targetPoint and inPlay from
        // PhotonUpdate.
        if (messenger.IsMine())
        {
            inPlay = true;
            inEncounter = false;

            currentEncounter = SessionManager.instance.roomManager.GetNextEncounter(playerId);
            targetPoint = currentEncounter.transform.position;
        }
    }

    public bool SpendMana(int manaToSpend)
    {
        // Spending is owner-only and fails without change when the cost exceeds currentMana, the
        // whole value from the last in-play FixedUpdate.
        if (!messenger.IsMine()) { return false; }

        if(manaToSpend > currentMana)
        {
            return false;
        }

        ChangeMana(-manaToSpend);

        return true;
    }

    public void ChangeMana(int manaDelta)
    {
        // Adds to the fractional progress and caps it at the pool maximum; nothing here sets a
        // lower bound.
        currentManaRegenProgress += manaDelta;

        currentManaRegenProgress = Mathf.Min(currentManaRegenProgress, GameManager.instance.balancing.playerStats.maximumManaPool);
    }

    public int GetMana()
    {
        return currentMana;
    }

    public Combat GetCombatModule()
    {
        return combat;
    }

    public Health GetHealth()
    {
        return health;
    }

    public void SetBar(HealthUI bar)
    {
        health.SetBar(bar, this);
    }

    public List<Character> TargetsInRoom()
    {
        // Falls back to a new empty list before any encounter has been set.
        return currentEncounter != null ? currentEncounter.enemies : new List<Character>();
    }

    public bool GetAliveAndInPlay()
    {
        return inPlay && !health.isDead;
    }

    public void SetupPlayer(EquipmentManager.Gender gender, Dictionary<EquipmentSlot, int> appearance)
    {
        // The chosen body prefab becomes a child of this object and its Animator is handed to the
        // animation wrapper.
        GameObject newCharacter = Instantiate((gender == EquipmentManager.Gender.FEMALE) ? femaleCharacter : maleCharacter, transform);
        anim.animator = newCharacter.GetComponent<Animator>();
        newCharacter.GetComponent<CharacterVisuals>().SetCurrentAppearance(appearance);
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

    public bool IsMine()
    {
        return true;
    }

    public void AddMod(Combat.CombatModType modType, float delta, float time, string modName, string iconName)
    {
        combat.AddMod(modType, delta, time, modName, iconName);
    }

    public void ShowCombatText(string icon, string text)
    {
        combat.ShowHoverText(icon, text);
    }

    public int GetUID()
    {
        return 0;
    }

    public bool IsDead()
    {
        return health.isDead;
    }

    public Character GetActual()
    {
        return this;
    }

    public bool CanTriggerAbility(Ability ability)
    {
        // Compares cost with whole mana and requires being alive and in play; TriggerAbility goes
        // through SpendMana, which repeats the cost check and adds the owner check.
        return ability.cost <= GetMana() && GetAliveAndInPlay();
    }

    public void TriggerAbility(Ability ability)
    {
        if (!SpendMana(ability.cost)) { return; }

        ability.Trigger(this);
    }
}

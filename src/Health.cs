/*
 * Tracks a character's health, shows each change as floating text and particle effects, and raises
 * damage and death events. Change clamps health at zero and passes the change to the attached
 * Character for display. Validate then decides death, on the owning client only, and PhotonUpdate
 * copies the same three fields to other clients. Unless it is marked as a player bar, Start spawns
 * a floating HealthUI bar that follows healthBarAnchor, and OnDestroy removes that bar together
 * with this component.
 */
using System;
using UnityEngine;


public class Health : MonoBehaviour
{
    [SerializeField] private ParticleSystem woundEffect;
    [SerializeField] private ParticleSystem healEffect;
    [SerializeField] private Color healthBarColour;
    [SerializeField] private Vector2 healthBarOffset;
    [SerializeField] private Transform healthBarAnchor;

    public Action OnDeath;
    public Action OnDamage;
    public bool isDead = false;
    public float maxHealth;
    public float currentHealth;
    public bool isBoss = false;

    private HealthUI healthUI;

    //CHARACTER THIS IS ATTACHED TO
    public Character character;
    public bool isPlayerBar; //if it's a player bar, don't create healthbars


    private static Color negativeHealth = new Color(1, 0, 0, 1);
    private static Color positiveHealth = new Color(0, 1, 0, 1);
    private static Color neutralHealth = new Color(0.5f, 0.5f, 0.5f, 1);

    /// <summary>
    /// Picks green for a gain, red for a loss and grey for a change of exactly zero.
    /// </summary>
    private Color GetHealthColour(float delta)
    {
        if (delta > 0)
        {
            return positiveHealth;
        }
        else if (delta < 0)
        {
            return negativeHealth;
        }
        return neutralHealth;
    }

    private void Start()
    {
        if (!isPlayerBar)
        {
            GameObject uiObject = Resources.Load<GameObject>("prefabs/Healthbar");
            GameObject ui = Instantiate(uiObject, GameUI.Instance.floatingTextAnchor);
            // Moving the bar to the first sibling makes it render behind everything else already
            // under the floating text anchor.
            ui.transform.SetAsFirstSibling();
            SetBar(ui.GetComponent<HealthUI>());
        }
    }

    public void SetBar(HealthUI barUI, Player player = null)
    {
        healthUI = barUI;
        barUI.SetSource(this, healthBarAnchor, healthBarColour, healthBarOffset, player);
    }
    public void SetCharacter(Character character)
    {
        this.character = character;
    }

    /// <summary>
    /// Values are read in the same order they are written, so reordering either branch would assign
    /// the wrong values on receiving clients.
    /// </summary>
    public void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(isDead);
            stream.SendNext(maxHealth);
            stream.SendNext(currentHealth);
        }
        else
        {
            isDead = (bool)stream.ReceiveNext();
            maxHealth = (float)stream.ReceiveNext();
            currentHealth = (float)stream.ReceiveNext();
        }
    }

    public void ShowHealthChange(float delta, string effect)
    {
        // A non-empty effect marks the change as important: it plays the particle effects, may
        // raise OnDamage and uses the big floating text size instead of the normal one.
        bool isImportant = !string.IsNullOrEmpty(effect);
        if (isImportant)
        {
            if (delta > 0 && healEffect != null)
            {
                healEffect.Play();
            }
            if (delta < 0 && woundEffect != null)
            {
                woundEffect.Play();
            }
            if(delta < 0 && currentHealth - delta > 0)
            {
                if(OnDamage != null) { OnDamage(); }
            }
        }

        //Create Floating Text
        FloatingText.Spawn(
            gameObject,
            new Vector2(0, 15),
            delta.ToString(),
            GetHealthColour(delta),
            isImportant ? GameManager.instance.balancing.constants.bigFloatingText : GameManager.instance.balancing.constants.normalFloatingText,
            effect
            );
    }

    public void SetStartingHealth(float startingHealth)
    {
        maxHealth = startingHealth;
        currentHealth = startingHealth;
    }

    /// <summary>
    /// With ignoreDeath left false, a dead character ignores every change, so healing cannot revive
    /// it unless the caller passes true.
    /// </summary>
    public void Change(float healthDelta, bool ignoreDeath = false, string effect = "")
    {
        if (ignoreDeath == false && isDead) { return; }

        // Health never goes below zero: 5 health with a change of -8 becomes 0, though the full -8
        // is still passed on for display.
        currentHealth = Mathf.Max(0, currentHealth + healthDelta);

        character.ShowHealthChange(healthDelta, effect);
        Validate();
    }
    private void Validate()
    {
        // Only the client that owns the character decides death, and the others receive isDead
        // through PhotonUpdate. Death is flagged only when an OnDeath handler is registered.
        if (!character.IsMine()) { return; }
        if (currentHealth <= 0 && OnDeath != null)
        {
            isDead = true;
            OnDeath();
        }
        else
        {
            isDead = false;
        }
    }

    private void OnDestroy()
    {
        if (healthUI != null) { Destroy(healthUI.gameObject); }
    }
}

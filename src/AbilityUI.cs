/*
 * Drives one ability card in the hand: it shows the linked ability, greys it out when the local
 * player cannot trigger it, and runs a global cooldown after each use. A short tap triggers the
 * ability through the player. Holding for more than half a second instead calls the ability
 * trigger with both flags set, and clears it on release without casting. After a cast with a
 * positive cooldown, the card locks and swaps its ability for the ability manager's next one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AbilityUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Ability activeAbility;

    public Text titleText;
    public Text descText;
    public Text costText;
    public Image icon;
    public Image cooldownOverlay;
    public Image costIcon;
    public Button button;

    private bool isLocked;
    private float timeCoolingDown;

    private bool beingPressed;
    private bool beingHeld;
    private float holdTime;

    // Use this for initialization
    void Start()
    {
        cooldownOverlay.gameObject.SetActive(false);
    }

    public void Link(Ability ability)
    {
        activeAbility = ability;
        titleText.text = ability.title;
        if (descText)
        {
            descText.text = ability.desc;
        }
        icon.sprite = ability.icon;
        costText.text = ability.cost.ToString();
    }

    private void Update()
    {
        // Nothing updates until a local player exists and an ability is linked.
        if (SessionManager.instance.myPlayer == null || activeAbility == null)
            return;

        // While locked the button stays non-interactable, as set on release; once unlocked, the
        // next frame's check decides whether it is enabled again.
        if (isLocked)
        {
            costIcon.color = Color.grey;
            icon.color = Color.grey;
            timeCoolingDown += Time.deltaTime;
            // The overlay empties as the cooldown runs: with a 2 second cooldown, after 0.5
            // seconds the fill is 1 - 0.25 = 0.75.
            cooldownOverlay.fillAmount = 1 - timeCoolingDown / GameManager.instance.balancing.playerStats.abilityGlobalCooldown;

            if (timeCoolingDown >= GameManager.instance.balancing.playerStats.abilityGlobalCooldown)
            {
                timeCoolingDown = 0;
                cooldownOverlay.gameObject.SetActive(false);
                isLocked = false;
            }
        }
        else if (SessionManager.instance.myPlayer.CanTriggerAbility(activeAbility))
        {
            icon.color = Color.white;
            costIcon.color = Color.white;
            button.interactable = true;
        }
        else
        {
            icon.color = Color.grey;
            costIcon.color = Color.grey;
            button.interactable = false;
        }

        if(beingPressed)
        {
            holdTime += Time.deltaTime;
            // beingHeld makes the hold call fire only once per press.
            if(holdTime > 0.5f && !beingHeld)
            {
                beingHeld = true;
                SessionManager.instance.abilities.abilityTrigger.TriggerAbility(activeAbility, true, true);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A release after a hold only clears the trigger and never casts.
        if(beingHeld)
        {
            SessionManager.instance.abilities.abilityTrigger.TriggerAbility(activeAbility, false, false);
            beingHeld = false;
        }
        else if (button.interactable)
        {
            SessionManager.instance.myPlayer.TriggerAbility(activeAbility);

            // This extra trigger call happens only the first time this ability is used.
            if (!activeAbility.toolTipShown)
            {
                activeAbility.toolTipShown = true;
                SessionManager.instance.abilities.abilityTrigger.TriggerAbility(activeAbility, true, false);
            }

            if (GameManager.instance.balancing.playerStats.abilityGlobalCooldown > 0f)
            {
                cooldownOverlay.gameObject.SetActive(true);
                button.interactable = false;
                timeCoolingDown = 0;
                isLocked = true;
                // The used ability goes back into the deck and the card shows the manager's
                // previewed ability. With a zero cooldown the card is neither locked nor replaced.
                Link(SessionManager.instance.abilities.RequestNewAbility(activeAbility));
            }
        }

        beingPressed = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        holdTime = 0;
        beingHeld = false;
        beingPressed = true;
    }
}

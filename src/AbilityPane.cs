/*
 * Shows one ability in a pane: its cost, level, title, description and icon, plus its progress
 * toward the next level and an upgrade button. Setup stores the ability and fills the pane through
 * UpdateAbility, which can be called again whenever the ability changes. SetupChest fills only the
 * text and icon. SetState separately sets the equip button and text colours for whether the
 * ability is equipped, equippable or unavailable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AbilityPane : MonoBehaviour
{
    [SerializeField] private Text costLabel;
    [SerializeField] private Text levelLabel;
    [SerializeField] private Text levelProgressLabel;
    [SerializeField] private Slider levelProgress;

    [SerializeField] private Text titleLabel;
    [SerializeField] private Text descLabel;

    [SerializeField] private Image icon;
    [SerializeField] private Image iconHolder;
    [SerializeField] private Sprite holderNormal;
    [SerializeField] private Sprite holderDisabled;

    [SerializeField] private Color bgActive;
    [SerializeField] private Color bgNormal;
    [SerializeField] private Color bgDisabled;
    
    [SerializeField] private Color textActive;
    [SerializeField] private Color textNormal;
    [SerializeField] private Color textDisabled;

    public bool hideProgressBarWhenUpgraded;

    public GameObject notifierNew;
    public GameObject notifierUpgrade;

    public Button setButton;
    public Button upgradeButton;
    public Text setButtonText;
    public Text upgradeButtonLabel;
    public Text upgradeCostLabel;

    /// <summary>
    /// LOADOUT shows a greyed EQUIPPED button, ENABLED a live EQUIP button, and DISABLED hides the
    /// button and greys the icon and text.
    /// </summary>
    public enum PaneState { LOADOUT, ENABLED, DISABLED }

    public PaneState state;

    public Ability ability;

    private Monetisation.Item goldItem;

    void Start()
    {
        goldItem = Monetisation.AllItems.Instance.items.FirstOrDefault(x => x.name == "upgradecurrency");
    }

    public void Setup(Ability ability)
    {
        this.ability = ability;
        UpdateAbility();
    }

    public void UpdateAbility()
    {
        costLabel.text = ability.cost.ToString();
        levelLabel.text = ability.Level.ToString();

        // Title and description labels are optional here, since some pane layouts may not have
        // them.
        if (titleLabel != null)
        {
            titleLabel.text = ability.title;
        }

        if (descLabel != null)
        {
            descLabel.text = ability.desc;
        }

        icon.sprite = ability.icon;

        // The whole progress and upgrade block runs only when a progress slider is assigned; the
        // progress label, upgrade button and upgrade cost label are then needed too.
        if (levelProgress != null)
        {
            var levelProgr = ability.LevelProgress;
            var levelBracket = ability.LevelBracket;
            // A bracket of zero means there is no next level, so the bracket is never counted as
            // reached at the maximum level.
            bool bracketReached = levelProgr >= levelBracket && levelBracket > 0;
            // With progress 3 and bracket 5 the slider shows 0.6 and the label reads 3/5; with
            // bracket 0 the bar is full and reads MAX.
            levelProgress.value = levelBracket == 0 ? 1 : levelProgr / (float)levelBracket;
            levelProgressLabel.text = levelBracket == 0 ? "MAX" : string.Format("{0}/{1}", levelProgr, levelBracket);
            // The bar is hidden only when this pane asks for it and the ability is ready to
            // upgrade.
            bool hideProgress = hideProgressBarWhenUpgraded && bracketReached;
            levelProgress.gameObject.SetActive(!hideProgress);
            levelProgressLabel.gameObject.SetActive(!hideProgress);

            // The upgrade button appears once the bracket is reached, but can be pressed only when
            // the ability itself allows the upgrade.
            upgradeButton.gameObject.SetActive(bracketReached);
            upgradeButton.interactable = ability.CanUpgrade();
            upgradeCostLabel.text = ability.UpgradeCost.ToString();
        }
    }

    /// <summary>
    /// Fills the same labels and icon as UpdateAbility but leaves the progress bar and upgrade
    /// button untouched.
    /// </summary>
    public void SetupChest(Ability ability, bool newAbility)
    {
        this.ability = ability;

        costLabel.text = ability.cost.ToString();
        levelLabel.text = ability.Level.ToString();

        if (titleLabel != null)
        {
            titleLabel.text = ability.title;
        }

        if (descLabel != null)
        {
            descLabel.text = ability.desc;
        }

        icon.sprite = ability.icon;
    }

    public void SetState(PaneState state)
    {
        this.state = state;

        // The equip button is shown for both LOADOUT and ENABLED; only its text and
        // interactability tell them apart.
        setButton.gameObject.SetActive(state != PaneState.DISABLED);
        icon.color = state == PaneState.DISABLED ? Color.grey : Color.white;

        switch (state)
        {
            case PaneState.LOADOUT:
                titleLabel.color = textNormal;
                descLabel.color = textNormal;
                setButton.interactable = false;
                setButtonText.text = "EQUIPPED";
                setButtonText.color = Color.grey;
                break;
            case PaneState.ENABLED:
                titleLabel.color = textNormal;
                descLabel.color = textNormal;
                setButton.interactable = true;
                setButtonText.text = "EQUIP";
                setButtonText.color = Color.white;
                break;
            // The button is hidden in this state, so its interactable flag is left as it was.
            case PaneState.DISABLED:
                titleLabel.color = textDisabled;
                descLabel.color = textDisabled;
                setButtonText.text = string.Empty;
                break;
        }
    }
}

/*
 * Builds the ability loadout screen: a row of equipped abilities at the top and a scrolling
 * library of every ability below it. Once the view is scrolled down, a condensed copy of the
 * loadout replaces the top bar. Swapping takes two steps: SetAbility picks a library ability and
 * makes the condensed slots clickable, then ChooseButton writes it into the clicked slot of the
 * saved loadout, or CancelAbility backs out. RefreshUI re-syncs every pane with the saved loadout
 * and ability levels, then re-sorts the library. While nothing touches the screen, Update eases
 * the scroll view to rest at either the loadout or the library.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoadoutUI : MonoBehaviour
{
    [SerializeField] private AbilityPane[] mainLoadout;
    [SerializeField] private AbilityLoadoutButton[] condensedLoadout;
    [SerializeField] private Sprite activeButtonBG;
    [SerializeField] private Sprite normalButtonBG;
    [SerializeField] private Transform library;
    [SerializeField] private RectTransform fullPane;
    [SerializeField] private RectTransform mainLoadoutPane;
    [SerializeField] private RectTransform firstBreak;
    [SerializeField] private RectTransform secondBreak;
    [SerializeField] private RectTransform libraryTitle;
    [SerializeField] private RectTransform lockedSection;
    [SerializeField] private GameObject clickthrough;
    [SerializeField] private GameObject topBar;
    [SerializeField] private GameObject condensedLoadoutPane;
    [SerializeField] private Text condensedTitle;
    [SerializeField] private Color condensedNormalColour;
    [SerializeField] private Color condensedSelectColour;
    [SerializeField] private Text libraryStats;
    private List<AbilityPane> libraryPanes;
    [SerializeField] private GameObject libraryAbilityPrefab;
    [SerializeField] private GameObject linebreakPrefab;
    [SerializeField] private GameObject upgradePrefab;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private float verticalScrollPosLoadout;
    [SerializeField] private float verticalScrollPosLibrary;
    [SerializeField] private float verticalThresholdResistance;
    [SerializeField] private float scrollCorrectionSpeed;

    private TutorialOverlayUI tutorialOverlayUi;
    private List<Transform> lineBreaks;
    private Ability[] abilities;
    /// <summary>
    /// Library ability waiting for a slot; set by SetAbility and cleared by ChooseButton or
    /// CancelAbility.
    /// </summary>
    private Ability chosenAbility;
    private GameObject titleScreen;
    private int currentIndex;
    /// <summary>
    /// Full content height in pixels, used to turn the scroll rect's normalized position into a
    /// pixel distance from the top.
    /// </summary>
    private float totalScrollHeight;

    /// <summary>
    /// True while the view should rest at the loadout; Update clears it once the view reaches the
    /// library and sets it again back at the top.
    /// </summary>
    bool loadoutMode = true;

    public void Start()
    {
        int loadoutLength = SaveData.Instance.currentLoadout.Length;

        abilities = Resources.LoadAll<Ability>("abilities");
        //Setup main loadout
        for (int i = 0; i < mainLoadout.Length; i++)
        {
            if (i < loadoutLength)
            {
                mainLoadout[i].gameObject.SetActive(true);
                string abilityName = SaveData.Instance.currentLoadout[i];
                Ability currentAbility = abilities.FirstOrDefault(x => x.internalname == abilityName);

                if (currentAbility != null)
                {
                    mainLoadout[i].Setup(currentAbility);
                    mainLoadout[i].upgradeButton.onClick.AddListener(() =>
                    {
                        Upgrade(currentAbility);
                    });

                    condensedLoadout[i].icon.sprite = currentAbility.icon;
                    condensedLoadout[i].manaCost.text = currentAbility.cost.ToString();
                    condensedLoadout[i].abilityName.text = currentAbility.title;

                    // Copying i is needed because the lambda would otherwise capture the shared
                    // loop variable, and every button would then see its final value,
                    // mainLoadout.Length.
                    int index = i;

                    condensedLoadout[i].button.onClick.AddListener(() =>
                    {
                        ChooseButton(index);
                    });
                }
            }
        }

        // These values replace whatever the inspector set: the library rests 1100 pixels from the
        // top and the loadout at the top, with a 10 pixel dead zone.
        verticalScrollPosLibrary = 1100;
        verticalScrollPosLoadout = 0;
        verticalThresholdResistance = 10;


        float totalScrollHeight = libraryTitle.rect.height + lockedSection.rect.height;

        //Setup library
        libraryPanes = new List<AbilityPane>();
        lineBreaks = new List<Transform>();
        for (int i = 0; i < abilities.Length; i++)
        {
            GameObject obj = Instantiate(libraryAbilityPrefab, library);
            AbilityPane pane = obj.GetComponent<AbilityPane>();
            totalScrollHeight += obj.GetComponent<RectTransform>().rect.height;

            pane.Setup(abilities[i]);
            libraryPanes.Add(pane);

            Ability currentAbility = abilities[i];

            pane.setButton.onClick.AddListener(() =>
            {
                SetAbility(currentAbility);
            });

            pane.upgradeButton.onClick.AddListener(() =>
            {
                Upgrade(currentAbility);
            });

            if (i < abilities.Length - 1)
            {
                GameObject lineBreak = Instantiate(linebreakPrefab, library);
                lineBreaks.Add(lineBreak.transform);
                totalScrollHeight += lineBreak.GetComponent<RectTransform>().rect.height;
            }
        }

        library.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalScrollHeight);

        // The scrollable content adds both section breaks and the loadout pane on top of the
        // library height.
        this.totalScrollHeight = totalScrollHeight + firstBreak.rect.height + secondBreak.rect.height + mainLoadoutPane.rect.height;

        //Setup content
        fullPane.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.totalScrollHeight);

        foreach (AbilityLoadoutButton button in condensedLoadout)
        {
            button.button.interactable = false;
        }

        SetLibraryState();

        scrollRect.onValueChanged.AddListener(ScrollRectChanged);
        RefreshUI();
    }


    private void ScrollRectChanged(Vector2 newPos)
    {
        // The condensed loadout replaces the top bar once the view is scrolled more than half a
        // screen. With 3000 pixels of content and a normalized position of 0.8, the offset is 600,
        // which is over the 540 threshold of a 1080 pixel screen.
        bool hideTopBar = (1 - scrollRect.verticalNormalizedPosition) * this.totalScrollHeight > Screen.height * 0.5f;
        topBar.SetActive(!hideTopBar);
        condensedLoadoutPane.SetActive(hideTopBar);
    }


    public void Toggle(bool show)
    {
        gameObject.SetActive(show);
        if (titleScreen == null)
        {
            titleScreen = GameObject.Find("TitleScreenUI");
        }
        titleScreen.SetActive(!show);
    }

    //Chooses a button to replace
    public void ChooseButton(int index)
    {
        // Expects chosenAbility to have been set by SetAbility; the condensed buttons that call
        // this are only interactable in between.
        AudioManager.instance.Play("SFX_GUI_Ability_LoadoutSwap_01");

        clickthrough.SetActive(false);
        foreach (AbilityLoadoutButton button in condensedLoadout)
        {
            button.button.interactable = false;
        }

        condensedLoadoutPane.GetComponent<Image>().color = condensedNormalColour;
        condensedTitle.text = "CURRENT LOADOUT";

        SaveData.Instance.currentLoadout[index] = chosenAbility.internalname;
        SaveData.Instance.SaveToJSON();

        mainLoadout[index].Setup(chosenAbility);
        // RefreshUI then sees this slot unchanged, so the upgrade listener moves to the new ability
        // here.
        Ability swappedAbility = chosenAbility;
        mainLoadout[index].upgradeButton.onClick.RemoveAllListeners();
        mainLoadout[index].upgradeButton.onClick.AddListener(() =>
        {
            Upgrade(swappedAbility);
        });

        condensedLoadout[index].icon.sprite = chosenAbility.icon;
        condensedLoadout[index].manaCost.text = chosenAbility.cost.ToString();
        condensedLoadout[index].ability = chosenAbility;
        condensedLoadout[index].abilityName.text = chosenAbility.title;

        chosenAbility = null;

        SetLibraryState();
        RefreshUI();
    }

    /// <summary>
    /// Starts a swap: the ability is held until a condensed slot is clicked, and the clickthrough
    /// object is shown while the choice is pending.
    /// </summary>
    public void SetAbility(Ability ability)
    {
        AudioManager.instance.Play("SFX_GUI_Ability_SelectSet_01");
        clickthrough.SetActive(true);
        chosenAbility = ability;

        foreach (AbilityLoadoutButton button in condensedLoadout)
        {
            button.button.interactable = true;
        }

        condensedTitle.text = "SELECT ABILITY TO SWAP OUT";
        condensedLoadoutPane.GetComponent<Image>().color = condensedSelectColour;

        RefreshUI();
    }

    public void CancelAbility()
    {
        AudioManager.instance.Play("SFX_GUI_BackSelect_01");
        clickthrough.SetActive(false);
        chosenAbility = null;

        foreach (AbilityLoadoutButton button in condensedLoadout)
        {
            button.button.interactable = false;
        }
        condensedLoadoutPane.GetComponent<Image>().color = condensedNormalColour;
        condensedTitle.text = "CURRENT LOADOUT";
        RefreshUI();
    }

    public void Upgrade(Ability ability)
    {
        GameObject obj = Instantiate(upgradePrefab, Popup.contentAnchor);
        UpgradeUI upgradeUI = obj.GetComponent<UpgradeUI>();
        upgradeUI.Setup(ability);
        RefreshUI();
    }

    private void SetLibraryState()
    {
        // A pane is LOADOUT when its ability is equipped, ENABLED when it is owned (level above
        // zero) and DISABLED otherwise.
        foreach (AbilityPane pane in libraryPanes)
        {
            if (SaveData.Instance.currentLoadout.Contains(pane.ability.internalname))
            {
                pane.SetState(AbilityPane.PaneState.LOADOUT);
            }
            else if (pane.ability.Level > 0)
            {
                pane.SetState(AbilityPane.PaneState.ENABLED);
            }
            else
            {
                pane.SetState(AbilityPane.PaneState.DISABLED);
            }
        }

        int i = 0;
        bool lockedSectionShown = false;
        // Re-sorts by moving each pane to the end in turn. Non-disabled panes come first (true
        // sorts after false, hence descending), then cheaper abilities, then by title, so among
        // enabled abilities costing 3 and 1, the cost 1 pane comes first.
        foreach (AbilityPane pane in libraryPanes.OrderByDescending(x => x.state != AbilityPane.PaneState.DISABLED).ThenBy(x => x.ability.cost).ThenBy(x => x.ability.title))
        {
            // The locked section header is moved just before the first pane whose ability is still
            // at level zero, and only once.
            if (!lockedSectionShown && pane.ability.Level == 0)
            {
                lockedSectionShown = true;
                lockedSection.SetAsLastSibling();
            }
            pane.transform.SetAsLastSibling();
            // Each pane is followed by the next line break in list order; the last pane gets none,
            // because there is one fewer break than abilities.
            if (i < lineBreaks.Count)
            {
                lineBreaks[i].SetAsLastSibling();
            }
            i++;
        }

        libraryStats.text = string.Format("{0}/{1} ABILITIES COLLECTED", abilities.Count(x => x.Level > 0), abilities.Length);
    }

    private void RefreshUI()
    {
        foreach (AbilityPane pane in libraryPanes)
        {
            pane.UpdateAbility();
        }
        // Slots past the saved loadout stay unset, as in Start.
        for (int i = 0; i < mainLoadout.Length && i < SaveData.Instance.currentLoadout.Length; i++)
        {
            // Each slot is resolved from its saved name, and a name with no matching ability
            // leaves the slot as it is.
            Ability currAbility = abilities.FirstOrDefault(x => x.internalname == SaveData.Instance.currentLoadout[i]);
            if (currAbility == null)
            {
                continue;
            }
            // Rebinding happens only when the slot shows a different ability, so repeated
            // refreshes do not stack upgrade listeners.
            if (mainLoadout[i].ability != currAbility)
            {
                mainLoadout[i].Setup(currAbility);
                mainLoadout[i].upgradeButton.onClick.RemoveAllListeners();
                mainLoadout[i].upgradeButton.onClick.AddListener(() =>
                {
                    Upgrade(currAbility);
                });
            }
            else
            {
                mainLoadout[i].UpdateAbility();
            }

            if (condensedLoadout[i].ability != currAbility)
            {
                condensedLoadout[i].icon.sprite = currAbility.icon;
                condensedLoadout[i].manaCost.text = currAbility.cost.ToString();
                condensedLoadout[i].abilityName.text = currAbility.title;
                condensedLoadout[i].ability = currAbility;
            }
        }

        foreach (AbilityPane pane in mainLoadout.Where(x => x.ability != null))
        {
            pane.UpdateAbility();
        }

        SetLibraryState();
    }

    private void OnDisable()
    {
        topBar.SetActive(true);
        condensedLoadoutPane.SetActive(false);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start on the first activation, when the library is not built yet,
        // so in that case the refresh waits for Start.
        if (libraryPanes != null)
        {
            ScrollRectChanged(new Vector2());
            RefreshUI();
        }
    }

    private void Update()
    {
        // Snapping runs only while no finger or left mouse button is held, so it does not fight a
        // drag.
        if (Input.touchCount == 0 && !Input.GetMouseButton(0))
        {
            // Pixels scrolled from the top, where normalized position 1 is the top: 0.9 of 3000
            // pixels gives 300.
            float currentPos = (1 - scrollRect.verticalNormalizedPosition) * this.totalScrollHeight;
            // Converts a speed in screen heights per second into normalized units per frame, so
            // the on-screen speed does not depend on the content height.
            float speed = (scrollCorrectionSpeed * Screen.height / this.totalScrollHeight) * Time.deltaTime;
            if (loadoutMode)
            {
                if (currentPos > 0)
                {
                    // Within 10 pixels of the top (the loadout position plus the dead zone), the
                    // view eases back up, clamped so the normalized position does not pass 1.
                    if (currentPos < verticalScrollPosLoadout + verticalThresholdResistance)
                    {
                        scrollRect.verticalNormalizedPosition += Mathf.Min(speed, 1 - scrollRect.verticalNormalizedPosition);
                    }
                    else if (currentPos < verticalScrollPosLibrary)
                    {
                        float remainingDistance = (verticalScrollPosLibrary - currentPos) / this.totalScrollHeight;
                        // Otherwise it moves down toward the library, so at 300 of 3000 pixels it
                        // travels toward 1100. The extra 0.01 lets it pass the library position,
                        // so the next frame switches to library mode.
                        scrollRect.verticalNormalizedPosition -= Mathf.Min(speed, remainingDistance + 0.01f);
                    }
                    else
                    {
                        loadoutMode = false;
                    }
                }
            }
            else
            {
                if (currentPos <= 0)
                {
                    loadoutMode = true;
                }
                else if (currentPos < verticalScrollPosLibrary - verticalThresholdResistance)
                {
                    // In library mode, a view more than the dead zone above the library position
                    // is pulled all the way back up to the loadout.
                    scrollRect.verticalNormalizedPosition += speed;
                }
                else if (currentPos < verticalScrollPosLibrary)
                {
                    float remainingDistance = (verticalScrollPosLibrary - currentPos) / this.totalScrollHeight;
                    // Inside the dead zone it settles exactly onto the library position; anything
                    // below that is left where the user put it.
                    scrollRect.verticalNormalizedPosition -= Mathf.Min(speed, remainingDistance);
                }
            }
        }
    }
}

/*
 * Drives a swipeable title menu of content pages. Buttons, or horizontal touch and mouse drags,
 * choose the active page, and paging wraps around at both ends. Update builds up drag distance in
 * delta and slides the current page and the character model with it. On release it snaps back and
 * switches page if the drag passed boundLimit of the screen width. The shown character follows the
 * saved gender through EquipmentManager's OnEquipmentChange event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TitleContentMenu : MonoBehaviour
{
	[SerializeField]
	int startingIndex;
	[SerializeField]
	MenuContent[] content;
	[SerializeField]
	Button[] buttons;
    [SerializeField]
	float contentMoveSpeed;

    [SerializeField]
	float boundLimit;

    [SerializeField]
    private Animator anim;

    public GameObject character;

    [SerializeField]
    private GameObject maleCharacter;
    [SerializeField]
    private GameObject femaleCharacter;

    float xTarget;

	Vector2 delta;
	Vector2 lastMousePos;

    int currentMenu;

    private bool allowedToScroll;

    /// <summary>
    /// World X positions of the character on the home page (index 1) and equipment page (index 0);
    /// other pages use 0.
    /// </summary>
    private static float characterOffsetHome = -9.8f;

    public TutorialOverlayUI tutorialOverlayUi;

    private static float characterOffsetEquipment = -10f;

    /// <summary>
    /// Static so other scripts can read it; set once the drag reaches 5% of screen width, cleared
    /// on release.
    /// </summary>
    public static bool isDragging;

	void Start()
	{
        allowedToScroll = true;

		delta = Vector2.zero;

		for (int i = 0; i < buttons.Length; ++i)
		{
			// Copies i so each listener keeps its own index; the lambda would otherwise capture
			// the shared loop variable.
			int currIndex = i;
			buttons[i].onClick.AddListener(() =>
			{
				SetContent(currIndex);
				AudioManager.instance.Play("SFX_GUI_Generic_Swipe_02");
			});
		}

        SetContent(startingIndex);

        EquipmentManager.instance.OnEquipmentChange += RefreshCharacter;

        RefreshCharacter();
	}

    private void RefreshCharacter()
    {
        maleCharacter.SetActive(EquipmentManager.instance.GetGender() == EquipmentManager.Gender.MALE);
        femaleCharacter.SetActive(EquipmentManager.instance.GetGender() == EquipmentManager.Gender.FEMALE);

        character = EquipmentManager.instance.GetGender() == EquipmentManager.Gender.MALE ? maleCharacter : femaleCharacter;
    }

    /// <summary>
    /// Removes the handler so the event no longer calls into this menu after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        EquipmentManager.instance.OnEquipmentChange -= RefreshCharacter;
    }

	/// <summary>
	/// Assumes buttons has an entry for each content page, indexed the same way. Opening page 2 for
	/// the first time shows the abilities tutorial, and the flag is saved first.
	/// </summary>
	public void SetContent(int index)
	{
		for (int i = 0; i < content.Length; ++i)
		{
            bool isActive = i == index;
			content[i].gameObject.SetActive(isActive);
			buttons[i].interactable = !isActive;
            buttons[i].image.sprite = isActive ? content[i].activeButton : content[i].inactiveButton;
		}
		currentMenu = index;

        if (index == 2 && !SaveData.Instance.seenTutorialAbilities)
        {
            SaveData.Instance.seenTutorialAbilities = true;
            SaveData.Instance.SaveToJSON();

            tutorialOverlayUi.Display(TutorialOverlayUI.GameArea.ABILITIES_SCREEN, null);
        }
	}

	/// <summary>
	/// Wraps around: with 3 pages, PreviousIndex(0) is 2 and NextIndex(2) is 0.
	/// </summary>
	int PreviousIndex(int index)
	{
		if (index == 0)
		{
			return content.Length - 1;
		}
		return index - 1;
	}

	int NextIndex(int index)
	{
		if (index == content.Length - 1)
		{
			return 0;
		}
		return index + 1;
	}

    float GetCharacterOffset() 
    {
        if (currentMenu == 1)
        {
            return characterOffsetHome;
        }
        else if (currentMenu == 0)
        {
            return characterOffsetEquipment;
        } 
        else
        {
            return 0f;
        }
    }

	public void Update()
	{
		if (allowedToScroll)
		{
			if (Input.touchCount > 0)
			{
				switch (Input.GetTouch(0).phase)
				{
					case TouchPhase.Moved:
						// Subtracting finger movement makes a leftward swipe give a positive
						// delta.x, the same sign as the mouse branch below.
						delta -= Input.GetTouch(0).deltaPosition;
						break;
				}

                // Page 2 stays in place while being dragged.
                if (currentMenu != 2)
                    content[currentMenu].transform.position = new Vector3(Screen.width * 0.5f - delta.x, content[currentMenu].transform.position.y);


				if (delta.magnitude >= Screen.width * 0.05f)
                {
                    isDragging = true;
                }
			}
			else if (Input.GetMouseButtonDown(0))
			{
				// Records the press point so the held-button branch can add each frame's movement.
				lastMousePos = Input.mousePosition;
			}
			else if (Input.GetMouseButton(0))
			{
				delta += lastMousePos - new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				lastMousePos = Input.mousePosition;

                if (currentMenu != 2)
                    content[currentMenu].transform.position = new Vector3(Screen.width * 0.5f - delta.x, content[currentMenu].transform.position.y);

                if (delta.magnitude >= Screen.width * 0.05f)
                {
                    isDragging = true;
                }
			}
			else
			{
				// With no input and a nonzero delta, a drag has just ended.
				if (delta.magnitude != 0)
				{
                    content[currentMenu].transform.position = new Vector3(Screen.width * 0.5f, content[currentMenu].transform.position.y);

					// Only mostly horizontal drags change page. Example: with Screen.width 1080
					// and boundLimit 0.2 the threshold is 216 px, so delta.x 300 goes to the next
					// page and -300 to the previous one.
					if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
					{
						if (delta.x > Screen.width * boundLimit)
						{
							AudioManager.instance.Play("SFX_GUI_Generic_Swipe_02");
							SetContent(NextIndex(currentMenu));
						}
						else if (delta.x < Screen.width * -boundLimit)
						{
							AudioManager.instance.Play("SFX_GUI_Generic_Swipe_02");
							SetContent(PreviousIndex(currentMenu));
						}
					}

					delta = Vector2.zero;

                    isDragging = false;
				}
			}

            // If no character is set, falls back to finding the model by name.
            if (character == null)
            {
                character = GameObject.Find("Blade_warrior");
            }

            float offset = GetCharacterOffset();
            // The character shifts by delta.x as a fraction of screen width: on the home page,
            // with width 1080 and delta.x 540, it sits at -9.8 + 0.5 = -9.3.
            float xPos = offset + delta.x / Screen.width;
            character.transform.position = new Vector3(xPos, character.transform.position.y, character.transform.position.z);
		}
		else
		{
			// While scrolling is disabled, any partial drag is dropped.
			delta = Vector2.zero;
		}
	}

	public void ToggleAllowed(bool allowed)
	{
		allowedToScroll = allowed;
	}
}

/*
 * Persistent overlay for searching and loading screens. One instance survives scene loads, and
 * SetState switches which parts are visible. Update polls a given AsyncOperation, filling the
 * loading bar and returning to NONE once it is done. While searching, a random tip is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TransitionUI : MonoBehaviour
{
	public static TransitionUI instance;

	public enum State
	{
		NONE,
		SEARCHING,
		LOADING
	}

	public State state { get; private set; }

	AsyncOperation loadingOperation;

	[SerializeField]
	GameObject pane;
	[SerializeField]
	GameObject title;
	[SerializeField]
	GameObject spinner;
	[SerializeField]
	Slider loadingBar;

    public Button cancelButton;

    public Text tipText;

	void Awake()
	{
		// The first instance is kept across scene loads; any later copy, such as one in a reloaded
		// scene, destroys itself.
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Repeating the current state returns early, so the operation and tip are not replaced. Each
	/// real change resets the bar to 0 and stores operation, which may be null.
	/// </summary>
	public void SetState(State state, AsyncOperation operation = null, bool showTitle = false)
	{
		if (this.state == state)
		{
			return;
		}

		this.state = state;

        cancelButton.gameObject.SetActive(state == State.SEARCHING);
		spinner.SetActive(state == State.SEARCHING);
		loadingBar.value = 0;
		loadingBar.gameObject.SetActive(state == State.LOADING);
		// The pane is hidden only in NONE.
		pane.SetActive(state != State.NONE);
		loadingOperation = operation;

		title.SetActive(showTitle);
        SetupTip();
	}

    /// <summary>
    /// Only SEARCHING shows a tip; every other state hides the text.
    /// </summary>
    private void SetupTip()
    {
        if (state == State.SEARCHING)
        {
            tipText.gameObject.SetActive(true);

            // Integer Random.Range excludes 13, giving 0 to 12; any value without its own case
            // falls to default.
            int rnd = Random.Range(0, 13);
            switch (rnd)
            {
                case 0:
                    tipText.text = "Tip: Complete races to earns coins, which can be spent on chests.";
                    break;
                case 1:
                    tipText.text = "Tip: Chests contain cosmetic and ability upgrades for your character.";
                    break;
                case 2:
                    tipText.text = "Tip: Revisit the loadout screen - there might be a better combination of abilities to try!";
                    break;
                case 4:
                    tipText.text = "Tip: Different abilities cost different amounts of mana. Got the right balance?";
                    break; 
                case 5:
                    tipText.text = "Tip: Each ability has 5 levels of upgrade potential.";
                    break;
                case 6:
                    tipText.text = "Tip: Experiment with different combinations of equipped abilities.";
                    break;
                case 7:
                    tipText.text = "If you have any feedback, please leave a review on the app store!";
                    break;
                case 8:
                    tipText.text = "Why not customise your character to make you stand out from the crowd!";
                    break;
                case 9:
                    tipText.text = "Tip: There are 38 items of clothing to win in chests. Got 'em all?";
                    break;
                case 10:
                    tipText.text = "Tip: Be careful to pick the best timing when activating abilities!";                
                    break;
                case 11:
                    tipText.text = "Tip: Hold down on an ability icon to find out what it does, or check out the loadout screen!";
                    break;
                case 12:
                    tipText.text = "Tip: First player to slay the boss wins!";
                    break;
                default:
                    tipText.text = "Tip: First player to slay the boss wins!";
                    break;
            }
        } 
        else
        {

            tipText.gameObject.SetActive(false);
        }
    }

	void Update()
	{
		if (loadingOperation != null)
		{
			if (loadingOperation.isDone)
			{
				// Setting NONE passes no operation, which clears loadingOperation and ends this
				// polling.
				SetState(State.NONE);
			}
			else
			{
				// AsyncOperation.progress runs from 0 toward 1 as the load advances.
				loadingBar.value = loadingOperation.progress;
			}
		}
	}
}

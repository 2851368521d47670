/*
 * Drives the nickname popup: the shared popup button is enabled only for a non-empty name.
 * Accepting saves the name, enables the title screen's play button, refreshes the displayed
 * nickname and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class NicknameInput : MonoBehaviour
{
    public InputField nicknameInput;

	// Use this for initialization
	void Start ()
    {
        nicknameInput.text = PlayerPrefs.GetString("user_nickname");
        ValidateName(nicknameInput.text);

        // Validation re-runs on every edit of the field.
        nicknameInput.onValueChanged.AddListener(delegate (string input)
        {
            ValidateName(input);
        });
        Popup.button.onClick.AddListener(AcceptName);
    }

    private void ValidateName(string input)
    {
        Popup.button.interactable = !string.IsNullOrEmpty(input);
    }

    private void AcceptName()
    {
        PlayerPrefs.SetString("user_nickname", nicknameInput.text);
        GameObject.Find("TitleScreenUI").GetComponent<TitleScreenUI>().TogglePlayButton(true);
        FindObjectOfType<Nickname>().UpdateName();
        Popup.Hide(false);
    }

}

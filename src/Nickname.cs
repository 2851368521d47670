/*
 * Shows the saved nickname in upper case and, when none is saved, opens the popup with the
 * nickname entry prefab so one can be chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class Nickname : MonoBehaviour
{
    public Text nicknameLabel;
    public GameObject nicknamePrefab;

	// Use this for initialization
	void Start ()
    {
        UpdateName();
    }

    public void UpdateName()
    {
        string name = PlayerPrefs.GetString("user_nickname");
        nicknameLabel.text = name.ToUpper();

        if (string.IsNullOrEmpty(name))
        {
            Instantiate(nicknamePrefab, Popup.contentAnchor);
            Popup.Show("OK", false, false);
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one shared popup. Callers put their content under contentAnchor, add their own listeners
/// to button and call Show; Hide clears both again.
/// </summary>
public class Popup : MonoBehaviour
{
    public static Transform contentAnchor;
    public static Button button;

    static Popup instance;

    public GameObject panel;
    public Transform content;
    public Button actionButton;
    public Text actionLabel;
    public GameObject closeButton;

    bool closable;

    void Awake()
    {
        instance = this;
        contentAnchor = content;
        button = actionButton;
    }

    /// <summary>
    /// A closable popup shows its close button and is dismissed by a click through the backdrop.
    /// A non-persistent one also closes when its button is pressed.
    /// </summary>
    public static void Show(string buttonLabel, bool closable = true, bool persistent = true)
    {
        instance.closable = closable;
        instance.actionLabel.text = buttonLabel;
        instance.closeButton.SetActive(closable);
        if (!persistent)
        {
            button.onClick.AddListener(HideOnPress);
        }
        instance.panel.SetActive(true);
    }

    static void HideOnPress()
    {
        Hide(false);
    }

    public static void Hide(bool clickthrough)
    {
        if (clickthrough && !instance.closable)
        {
            return;
        }

        instance.panel.SetActive(false);
        foreach (Transform child in contentAnchor)
        {
            Destroy(child.gameObject);
        }
        button.onClick.RemoveAllListeners();
        button.interactable = true;
    }
}

/*
 * Full-screen tutorial overlay that shows one panel per game area and runs an optional callback
 * when it is tapped away.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialOverlayUI : MonoBehaviour
{
    public enum GameArea
    {
        IN_MATCH,
        ABILITIES_SCREEN,
        MAIN_MENU
    }

    public GameObject inMatchPanel;
    public GameObject abilitiesPanel;
    public GameObject mainMenuPanel;

    private System.Action dismissCallback;

    /// <summary>
    /// Stores callback, which may be null, turns off every panel, then enables only the one for
    /// gameArea.
    /// </summary>
    public void Display(GameArea gameArea, System.Action callback)
    {
        dismissCallback = callback;

        gameObject.SetActive(true);

        inMatchPanel.SetActive(false);
        abilitiesPanel.SetActive(false);
        mainMenuPanel.SetActive(false);

        switch (gameArea)
        {
            case GameArea.IN_MATCH:
                inMatchPanel.SetActive(true);
                break;
            case GameArea.ABILITIES_SCREEN:
                abilitiesPanel.SetActive(true);
                break;
            case GameArea.MAIN_MENU:
                mainMenuPanel.SetActive(true);
                break;
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the overlay and then runs the callback if one was given; the in-match caller uses this
    /// to start the countdown.
    /// </summary>
    public void OverlayPressed()
    {
        gameObject.SetActive(false);

        if (dismissCallback != null)
        {
            dismissCallback();
        }
    }
}

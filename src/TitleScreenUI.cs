/*
 * Runs the title screen as a single persistent instance that starts matchmaking, shows connection
 * errors in popups and falls back to an AI match. Pressing play resets the attempt count, asks the
 * scene manager to advance to the lobby after 1.5 seconds and locks the button. PhotonLauncher
 * starts TryPlaying by name once a room is joined without a second player. After more than two
 * failed attempts, SetupAIGame disconnects from Photon and starts an AI match.
 */
using UberLogger;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenUI : MonoBehaviour
{
    public static TitleScreenUI instance;

    public Text connectionFeedbackLabel;
    public Button playButton;
    public GameObject topBar;

    public GameObject popupError;

    /// <summary>
    /// Counts room leaves and random-join retries in TryPlaying; reset on each play press.
    /// </summary>
    int joinGameAttempts = 0;
    const int MAX_JOIN_ATTEMPTS = 2;

    // Use this for initialization
    public void Start()
    {
        // The first instance persists across scene loads; later copies destroy themselves, so
        // instance keeps pointing at the original.
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            TogglePlayButton(true);
        }

        else
        {
            Destroy(gameObject);
        }
    }

    public void PlayButtonPressed()
    {
        if (TitleContentMenu.isDragging)
            return;

        //Start trying to play
        joinGameAttempts = 0;
        GameSceneManager.instance.Invoke ("RequestAdvanceToLobby", 1.50f);

        GameObject.FindObjectOfType<TitleContentMenu>().character.GetComponent<Animator>().SetTrigger("Attack");

        AudioManager.instance.Play("SFX_GUI_BattleSelect_01");
        StartCoroutine(AudioFadeOut.FadeOut(MusicMaker.instance.source, 0.3f));

        TogglePlayButton(false);
    }

    public void ToggleFeedback(string message)
    {
        TransitionUI.instance.SetState(TransitionUI.State.NONE);

        Text feedback = Instantiate(popupError,Popup.contentAnchor).GetComponent<Text>();
        feedback.text = message;
        Popup.Show("OK", persistent: false);
    }

    public void TogglePlayButton(bool enable)
    {
        // Stays disabled until a nickname is saved, the same key PhotonLauncher uses for the
        // player's NickName.
        playButton.interactable = enable && !(string.IsNullOrEmpty(PlayerPrefs.GetString("user_nickname")));
    }

    public void SetState(bool show)
    {

        Debug.LogError("Setting state to " + show);
        gameObject.SetActive(show);

        if (show)
        {
            TogglePlayButton(true);
        }
    }

    void OnEnable() 
    {
        topBar.SetActive(true);
    }

    void OnDisable() 
    {
        topBar.SetActive(false);
    }

    IEnumerator TryPlaying()
    {
        yield return new WaitForSeconds(Random.Range(3f, 5f));

        if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount != 2)
        {
            joinGameAttempts++;

            PhotonNetwork.LeaveRoom();
            // Example: with MAX_JOIN_ATTEMPTS at 2, the third room left without an opponent makes
            // joinGameAttempts 3 and switches to an AI game.
            if (joinGameAttempts > MAX_JOIN_ATTEMPTS)
            {
                SetupAIGame();
            }

        }

        else if (PhotonNetwork.insideLobby && !PhotonNetwork.inRoom)
        {
            joinGameAttempts++;
            PhotonNetwork.JoinRandomRoom();

        }
    }

    public void SetupAIGame() 
    {
        PhotonNetwork.Disconnect();
        GameSceneManager.instance.isAIGame = true;
        GameSceneManager.instance.StartMatch();
    }
}

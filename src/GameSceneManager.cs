using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton on the PhotonLauncher object that moves between the title and the match:
/// matchmaking requests, starting a match against a player or the AI, and leaving it.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    public static GameSceneManager instance;

    public string titleScene = "Title";
    public string gameScene = "Game";

    // Set when the match is played against the AI rather than online.
    public bool isAIGame;

    PhotonLauncher launcher;

    void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        launcher = GetComponent<PhotonLauncher>();
    }

    /// <summary>
    /// Invoked by name after Play: shows the search overlay and connects, or goes straight to the
    /// AI game when the launcher bypasses Photon.
    /// </summary>
    public void RequestAdvanceToLobby()
    {
        if (launcher.debugBypassPhoton)
        {
            TitleScreenUI.instance.SetupAIGame();
            return;
        }

        TransitionUI.instance.SetState(TransitionUI.State.SEARCHING);
        launcher.Connect();
    }

    public void StartMatch()
    {
        TitleScreenUI.instance.SetState(false);

        if (isAIGame)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(gameScene);
            TransitionUI.instance.SetState(TransitionUI.State.LOADING, operation);
            return;
        }

        // Online the search overlay goes; the master loads the level and automatic scene sync
        // brings the other client along.
        TransitionUI.instance.SetState(TransitionUI.State.NONE);
        if (PhotonNetwork.isMasterClient)
        {
            if (launcher.closeRoomOnMatchStart)
            {
                PhotonNetwork.room.IsOpen = false;
            }
            PhotonNetwork.LoadLevel(gameScene);
        }
    }

    public void Disconnect()
    {
        PhotonNetwork.Disconnect();
    }

    public void LeaveMatch()
    {
        SceneManager.LoadScene(titleScene);
        isAIGame = false;
        TitleScreenUI.instance.SetState(true);
    }

    /// <summary>
    /// The search overlay's cancel button: stops the pending lobby request, the retry wait and
    /// the connection, then gives Play back.
    /// </summary>
    public void CancelSearch()
    {
        CancelInvoke("RequestAdvanceToLobby");
        launcher.CancelInvoke();
        TitleScreenUI.instance.StopAllCoroutines();
        PhotonNetwork.Disconnect();
        TransitionUI.instance.SetState(TransitionUI.State.NONE);
        TitleScreenUI.instance.TogglePlayButton(true);
    }
}

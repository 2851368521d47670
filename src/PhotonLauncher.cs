using System;
using Photon;
using UnityEngine;


/// <summary>
/// Persistent matchmaking singleton. After connecting, the auto-joined lobby triggers a random
/// join. If none is found it creates a room, and the match starts once a room holds exactly 2
/// players.
/// </summary>
public class PhotonLauncher : PunBehaviour {
	
	/// <summary>
	/// This client's version number. Users are separated from each other by gameversion (which allows you to make breaking changes).
	/// </summary>
	string _gameVersion = "3";

	/// <summary>
	/// With the &gt;= check below, MaxCcuReached gets 3 retries one second apart (4 attempts in
	/// all) before falling back to the AI game.
	/// </summary>
	private const int maxAttemptsToConnect = 3;

	/// <summary>
	/// Static so a launcher created on reloading the title scene finds the first one and destroys
	/// itself.
	/// </summary>
	public static GameObject persistentInstance;

	/// <summary>
	/// Scene manager of the game
	/// </summary>
	public GameSceneManager gameSceneManager;

	/// <summary>
	/// Min number of players per game
	/// </summary>
	public int minPlayersPerMatch;

	/// <summary>
	/// Max number of players per match
	/// </summary>
	public int maxPlayersPerMatch;

    /// <summary>
    /// Closes the room so new players aren't allowed to join the already started match.
    /// </summary>
    public bool closeRoomOnMatchStart;

    /// <summary>
    /// Show debug AI playing just for testing
    /// </summary>
    public bool debugBypassPhoton;

    /// <summary>
    /// Photon client Log level, useful to see what's going on
    /// </summary>
    public PhotonLogLevel Loglevel = PhotonLogLevel.Informational;

    //Listener for player disconnect, used to warn the client
    public Action OnPlayerDisconnected;

    /// <summary>
    /// Increments everytime the game attempts to connect to photon and fails due to CCU
    /// </summary>
    private int failedAttemptsToConnect;

    private bool isConnecting;

	#region MonoBehaviour CallBacks

	/// <summary>
	/// MonoBehaviour method called on GameObject by Unity during early initialization phase
	/// </summary>
	void Awake() {

        //Automatic scene sync and lobby join
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.automaticallySyncScene = true;

        //Client log level from unity inspector
        PhotonNetwork.logLevel = Loglevel;

		// The network settings above are applied even by a duplicate that is about to be
		// destroyed.
		if (persistentInstance == null) {
			DontDestroyOnLoad (this);
			persistentInstance = gameObject;
		} else {
			Destroy (gameObject);
			return;
		}
	}

    public void Connect()
    {
        isConnecting = true;
        // Does nothing when already connected, so a delayed retry that finds a live connection
        // does not reconnect or rejoin the lobby.
        if (!PhotonNetwork.connected) {

            Debug.LogError("Connecting to game.");
            /// We have to first connect to Photon, with our gameVersion. This will call ` OnConnectedToMaster()` as soon as 
            /// Connection is established. Check the authentication values in the Dashboard, if connection fails.
            PhotonNetwork.ConnectUsingSettings(_gameVersion);
        }
    }

    public void CreateRoom(string roomName)
    {
        RoomOptions roomOptions = new RoomOptions();
        // Cast to byte, so inspector values above 255 wrap. Matches start at exactly 2 players
        // whatever this limit is.
        roomOptions.MaxPlayers = (byte)maxPlayersPerMatch;

        PhotonNetwork.CreateRoom(roomName, roomOptions, null);
    }
    public void JoinRoom(string roomName)
    {
        PhotonNetwork.JoinRoom(roomName);
    }
    public void JoinRandomRoom()
    {
        Debug.LogError("Joining Random Room");
        PhotonNetwork.JoinRandomRoom();
    }

	#endregion
	

	#region PUN Overrides

    public override void OnJoinedLobby()
    {
        // A successful lobby join gives later capacity failures a fresh retry budget.
        failedAttemptsToConnect = 0;
        base.OnJoinedLobby();

        // Play is only enabled when this preference is non-empty. It also names the room created
        // on a failed random join.
        PhotonNetwork.player.NickName = PlayerPrefs.GetString("user_nickname");

        JoinRandomRoom();
    }

    public override void OnDisconnectedFromPhoton()
    {
    }

    public override void OnLeftRoom(){

        base.OnLeftRoom();

    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // Runs on a client already in the room. Hiding the room keeps random matchmaking from
        // sending a third player.
        if (PhotonNetwork.room.PlayerCount == 2)
        {

            PhotonNetwork.room.IsVisible = false;

            // The client that joined second starts its match in OnJoinedRoom instead.
            GameSceneManager.instance.StartMatch();

        }

        base.OnPhotonPlayerConnected(newPlayer);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {

        Debug.Log("Player left");

        // May have no subscriber.
        if(OnPlayerDisconnected != null)
        {
            OnPlayerDisconnected();
        }

        base.OnPhotonPlayerDisconnected(otherPlayer);
    }

    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        switch (cause)
        {
            case DisconnectCause.InternalReceiveException:
            case DisconnectCause.DisconnectByClientTimeout:
            case DisconnectCause.DisconnectByServerTimeout:
            case DisconnectCause.DisconnectByServerUserLimit:
            case DisconnectCause.DisconnectByServerLogic:
            case DisconnectCause.SecurityExceptionOnConnect:
            case DisconnectCause.ExceptionOnConnect:
            case DisconnectCause.Exception:
            case DisconnectCause.AuthenticationTicketExpired:
            case DisconnectCause.InvalidAuthentication:
                TitleScreenUI.instance.ToggleFeedback("Failed to connect.");
                break;
            case DisconnectCause.InvalidRegion:
                TitleScreenUI.instance.ToggleFeedback("Failed to connect. You're playing from an invalid region.");
                break;
            // Connect is re-invoked by its name string, so renaming it silently stops the retries.
            case DisconnectCause.MaxCcuReached:
                //If after a few tries it still doesn't let me in, just show the game against AI
                if (failedAttemptsToConnect >= maxAttemptsToConnect)
                {
                    TitleScreenUI.instance.SetupAIGame();
                }

                else
                {
                    //Wait a while and try again, because there might be CCU reached for a while
                    Invoke("Connect", 1f);
                    failedAttemptsToConnect++;
                }
                break;

            default:
                TitleScreenUI.instance.ToggleFeedback("Failed to connect.");
                break;
        }
            
            base.OnFailedToConnectToPhoton(cause);
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        base.OnPhotonJoinRoomFailed(codeAndMsg);
        
    }

    // Called when there's no room available for join
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Debug.Log("DemoAnimator/Launcher:OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = PLAYERS_PER_GAME}, null);");

        // A nickname of "Player1" gives the room name "Player1's Room".
        CreateRoom(PhotonNetwork.player.NickName + "'s Room");

    }

    // Called when this client created or joined a room
    public override void OnJoinedRoom()
    {
        Debug.Log("DemoAnimator/Launcher: OnJoinedRoom() called by PUN. Now this client is in a room.");

        if (PhotonNetwork.room.PlayerCount == 2)
        {
            GameSceneManager.instance.StartMatch();
        }

        else
        {
            // Started by name on the title UI object, so the method name must match and the wait
            // stops if that object is deactivated.
            TitleScreenUI.instance.StartCoroutine("TryPlaying");
        }
    }

	#endregion
}

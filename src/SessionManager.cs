/*
 * Runs one match between two players, either against a locally spawned AI opponent or over Photon
 * with the master client driving it. On the master, or in an AI game, Start spawns both
 * characters, assigns player IDs and takes bossZ from the last encounter point. In a networked
 * game it also spawns a SessionMessenger, whose Awake calls RegisterMessenger and starts an RPC
 * handshake that exchanges IDs and appearance before the other client asks the master to begin the
 * countdown. FixedUpdate on the master, or in an AI game, runs the countdown and then starts play,
 * and Player objects are added by ID through RegisterPlayer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SessionManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Start before the messenger is spawned, because SessionMessenger.Awake reads it.
	/// </summary>
	public static SessionManager instance;

	[HideInInspector]
	public AbilityManager abilities;
	public RoomManager roomManager;

	public GameObject gameOverScreen;
	public GameObject gameOverChest;
	public GameObject gameOverVictory;
	public GameObject gameOverDefeat;
	public Text goldCount;
	public Animator gameOverAnim;

	private SessionMessenger sessionMessenger;
	public NamesUI names;
	public CameraFollow myCamera;
	public CameraFollow theirCamera;

	public Text countdown;
	public TutorialOverlayUI tutorialOverlayUi;

	/// <summary>
	/// Keyed by player ID; the AI opponent uses -1.
	/// </summary>
	public Dictionary<int, Player> players { get; private set; }

	private int myPlayerID;
	private int theirPlayerID;
	/// <summary>
	/// Throws KeyNotFoundException if no player with myPlayerID has been registered yet;
	/// theirPlayer behaves the same way.
	/// </summary>
	public Player myPlayer
	{
		get { return players[myPlayerID]; }
	}
	public Player theirPlayer
	{
		get { return players[theirPlayerID]; }
	}

	public PlayerTracker myTracker;
	public PlayerTracker theirTracker;
	public HealthUI myHealthbar;
	public HealthUI theirHealthbar;

	/// <summary>
	/// Z position of the last entry in roomManager.myEncounterPoints, used as the end point for
	/// both trackers; the non-master client receives it by RPC.
	/// </summary>
	private float bossZ;

	/// <summary>
	/// timer counts down in seconds from 7 and lastTime holds the last whole second sent. Because
	/// lastTime starts at 5, the first tick (timer about 6.98, truncated to 6) differs and is sent,
	/// and Countdown shows it as hidden text.
	/// </summary>
	private float timer = 7f;
	private int lastTime = 5;
	private bool isCountingDown = false;

	private bool isPlaying = false;

	private void Start()
	{
		players = new Dictionary<int, Player>();

		instance = this;
		abilities = GetComponent<AbilityManager>();

		if (GameSceneManager.instance.isAIGame)
		{
			GameObject myChar = Instantiate(Resources.Load<GameObject>("prefabs/Player"), new Vector3(-10.0f, 0.3f, 0), Quaternion.identity);
			GameObject theirChar = Instantiate(Resources.Load<GameObject>("prefabs/Player"), new Vector3(10.0f, 0.3f, 0), Quaternion.identity);
			// The AI opponent always gets ID -1, which RegisterPlayer checks to give it a random
			// look.
			myPlayerID = 1;
			theirPlayerID = -1;

			myChar.GetComponent<Character>().SetPlayer(myPlayerID);
			theirChar.GetComponent<Character>().SetPlayer(theirPlayerID);

			names.SetupNames(PhotonNetwork.player.NickName, AIController.GetRandomName());
			AIController ai = gameObject.AddComponent<AIController>();
			ai.Setup(theirChar.GetComponentInChildren<Player>());

			bossZ = roomManager.myEncounterPoints[roomManager.myEncounterPoints.Length - 1].transform.position.z;

			roomManager.SpawnEncounters(myPlayerID, theirPlayerID);
			// Only the AI path starts the countdown here, after a 2 second delay; networked games
			// start it through the messenger handshake.
			Invoke("DisplayTutorialScreen", 2.0f);
		}
		else if (PhotonNetwork.isMasterClient)
		{
			GameObject myChar = PhotonNetwork.InstantiateSceneObject("prefabs/NetworkedPlayer", new Vector3(-10.0f, 0.3f, 0), Quaternion.identity, 0, null);
			GameObject theirChar = PhotonNetwork.InstantiateSceneObject("prefabs/NetworkedPlayer", new Vector3(10.0f, 0.3f, 0), Quaternion.identity, 0, null);
			myPlayerID = PhotonNetwork.player.ID;
			// The opponent is taken as otherPlayers[0], so there must be one other player in the
			// room.
			theirPlayerID = PhotonNetwork.otherPlayers[0].ID;
			
			myChar.GetComponent<Character>().SetPlayer(myPlayerID);
			theirChar.GetComponent<Character>().SetPlayer(theirPlayerID);

			names.SetupNames(PhotonNetwork.player.NickName, PhotonNetwork.otherPlayers[0].NickName);
			bossZ = roomManager.myEncounterPoints[roomManager.myEncounterPoints.Length - 1].transform.position.z;
			// Spawning the messenger runs its Awake on each client, which calls RegisterMessenger
			// and continues the handshake.
			PhotonNetwork.Instantiate("SessionMessenger", Vector3.zero, Quaternion.identity, 0);
			roomManager.SpawnEncounters(myPlayerID, theirPlayerID);
		}
	}

	/// <summary>
	/// Shows the in-match tutorial only once, saving the flag before display. The countdown starts
	/// when the overlay is dismissed, or at once if the tutorial was already seen.
	/// </summary>
	private void DisplayTutorialScreen()
	{
		if (!SaveData.Instance.seenTutorialInMatch)
		{
			SaveData.Instance.seenTutorialInMatch = true;
			SaveData.Instance.SaveToJSON();

			tutorialOverlayUi.Display(TutorialOverlayUI.GameArea.IN_MATCH, () =>
			{
				isCountingDown = true;
			});
		}
		else
		{
			isCountingDown = true;
		}
	}

	/// <summary>
	/// Only the master sends the IDs, and it passes them swapped so that the receiving client gets
	/// its own ID as myPlayerID.
	/// </summary>
	public void RegisterMessenger(SessionMessenger sessionMessenger)
	{
		this.sessionMessenger = sessionMessenger;

		if (PhotonNetwork.isMasterClient)
		{
			sessionMessenger.SendRegisterPlayers(theirPlayerID, myPlayerID, bossZ);
		}
	}

	/// <summary>
	/// Dictionary.Add throws if the same ID is registered twice. The local player gets its saved
	/// look, camera, tracker and ability binding. The AI (ID -1) gets a random gender and
	/// equipment, while a remote human's look arrives later through SetAppearance.
	/// </summary>
	public void RegisterPlayer(Player player)
	{
		bool isMine = player.playerId == myPlayerID;
		players.Add(player.playerId, player);

		player.SetBar(isMine ? myHealthbar : theirHealthbar);

		if (isMine)
		{
			instance.myCamera.target = player.gameObject;
			player.SetupPlayer(EquipmentManager.instance.GetGender(), EquipmentManager.instance.GetCurrentAppearance());
			myTracker.Setup(player, 0, bossZ, theirTracker);
			instance.abilities.SetPlayer(player);
		}
		else
		{
			instance.theirCamera.target = player.gameObject;

			if (player.playerId == -1) // ai
			{
                player.SetupPlayer(Random.Range(0, 2) == 0 ? EquipmentManager.Gender.MALE : EquipmentManager.Gender.FEMALE, GenerateRandomEquipment());
			}

            theirTracker.Setup(player, 0, bossZ, myTracker);
		}
	}

    /// <summary>
    /// Picks a random icon index per slot; integer Random.Range excludes the upper bound, so a slot
    /// with 3 icons yields 0, 1 or 2.
    /// </summary>
    public static Dictionary<EquipmentSlot, int> GenerateRandomEquipment()
    {
        Dictionary<EquipmentSlot, int> appearance = new Dictionary<EquipmentSlot, int>();

        foreach (EquipmentSlot slot in System.Enum.GetValues(typeof(EquipmentSlot)))
        {
            appearance.Add(slot, Random.Range(0, EquipmentManager.instance.GetIcons(slot).Length));
        }

        return appearance;
    }

	/// <summary>
	/// Runs on the non-master client when the master's RPC arrives: stores the IDs, sends this
	/// client's appearance, then asks the master to start the countdown.
	/// </summary>
	public void RegisterPlayers(int myPlayerID, int theirPlayerID, float bossZ)
	{
		this.myPlayerID = myPlayerID;
		this.theirPlayerID = theirPlayerID;
		this.bossZ = bossZ;

		sessionMessenger.SendAppearanceData(EquipmentManager.instance.GetGender(), EquipmentManager.instance.GetCurrentAppearance());

		sessionMessenger.SendStartCountdown();

		instance.names.SetupNames(PhotonNetwork.player.NickName, PhotonNetwork.otherPlayers[0].NickName);
	}

	/// <summary>
	/// Applies the opponent's look. On the master this is the reply to the other client's data, so
	/// it sends its own appearance back. The non-master does not reply, so the exchange ends after
	/// one round.
	/// </summary>
	public void SetAppearance(EquipmentManager.Gender gender, Dictionary<EquipmentSlot, int> appearance)
	{
		players[theirPlayerID].SetupPlayer(gender, appearance);

		if (PhotonNetwork.isMasterClient)
		{
			sessionMessenger.SendAppearanceData(EquipmentManager.instance.GetGender(), EquipmentManager.instance.GetCurrentAppearance());
		}
	}

	/// <summary>
	/// Runs on every client, and each one hides the countdown. Only the master or an AI game sets
	/// isPlaying and starts each registered player.
	/// </summary>
	public void StartGame()
	{
		Debug.Log("DEBUG - StartGame() Is master? " + PhotonNetwork.isMasterClient);
		countdown.transform.parent.gameObject.SetActive(false);
		if (GameSceneManager.instance.isAIGame || PhotonNetwork.isMasterClient)
		{
			isPlaying = true;
			Debug.Log("DEBUG - start game - players: " + players.Count);
			foreach (Player player in players.Values)
			{
				player.StartPlaying();
			}
		}
	}

	/// <summary>
	/// Runs on the master at the other client's request; it broadcasts the current lastTime and
	/// lets FixedUpdate begin counting.
	/// </summary>
	public void StartCountdown()
	{
		sessionMessenger.SendCountdown(lastTime);
		isCountingDown = true;
	}

	/// <summary>
	/// Numbers show only from 5 down: 6 or more hides the countdown panel, and 0 shows GO.
	/// </summary>
	public void Countdown(int count)
	{
		countdown.transform.parent.gameObject.SetActive(count <= 5);

		if (count == 0)
		{
			instance.countdown.text = "GO";
		}
		else if (count > 5)
		{
			instance.countdown.text = "";
		}
		else
		{
			instance.countdown.text = "" + count;
		}
	}

	/// <summary>
	/// Trace: timer starts at 7; at about 6.98 it truncates to 6, which is sent but hidden; 5 to 1
	/// are shown; 0.x truncates to 0 and shows GO. Once timer drops to 0 or below, (int)timer is
	/// still 0, so nothing more is sent; counting stops and the game starts.
	/// </summary>
	private void FixedUpdate()
	{
		if (GameSceneManager.instance.isAIGame || PhotonNetwork.isMasterClient)
		{
			if (isCountingDown)
			{
				timer -= Time.fixedDeltaTime;
				if ((int)timer != lastTime)
				{
					Debug.Log("DEBUG - send countdown");
					lastTime = (int)timer;
					if (GameSceneManager.instance.isAIGame)
					{
						Countdown(lastTime);
					}
					else
					{
						sessionMessenger.SendCountdown(lastTime);
					}
				}

				if (timer <= 0)
				{
					isCountingDown = false;
					Debug.Log("DEBUG - send start game");
					if (GameSceneManager.instance.isAIGame)
					{
						StartGame();
					}
					else
					{
						sessionMessenger.SendStartGame();
					}
				}
			}
		}
	}

	public void LeaveGame()
	{
		GameSceneManager.instance.LeaveMatch();
	}

	/// <summary>
	/// Returns theirPlayer only when given myPlayer; any other argument yields myPlayer.
	/// </summary>
	public Player GetOpponent(Player player)
	{
		return myPlayer == player ? theirPlayer : myPlayer;
	}
}

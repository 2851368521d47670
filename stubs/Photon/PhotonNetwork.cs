// Stand-in for Photon PUN classic: PhotonNetwork, the client's API, working against PhotonServer.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    public delegate void EventCallback(byte eventCode, object content, int senderId);

    public static EventCallback OnEventCall;

    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static PhotonLogLevel logLevel = PhotonLogLevel.ErrorsOnly;

    // OnMaster: connected, not in a lobby or room; Leaving: a LeaveRoom is under way.
    enum State { Disconnected, Connecting, OnMaster, InLobby, InRoom, Leaving }

    static State state;

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");
    public static Room room { get; private set; }

    public static bool connected { get { return state != State.Disconnected && state != State.Connecting; } }
    public static bool insideLobby { get { return state == State.InLobby; } }
    public static bool inRoom { get { return state == State.InRoom; } }

    // The player who has been in the room longest is its master.
    public static bool isMasterClient { get { return inRoom && room.players[0] == player; } }

    public static PhotonPlayer[] otherPlayers
    {
        get { return inRoom ? room.players.Where(p => p != player).ToArray() : new PhotonPlayer[0]; }
    }

    /// <summary>
    /// gameVersion is ignored here, while PUN reads its server settings for the app and region and
    /// keeps clients of different game versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (state != State.Disconnected)
        {
            Debug.LogWarning("PUN: ConnectUsingSettings() was called while connected or connecting.");
            return false;
        }
        state = State.Connecting;
        PhotonServer.Post(() =>
        {
            if (PhotonServer.ConnectFailure.HasValue)
            {
                DisconnectCause cause = PhotonServer.ConnectFailure.Value;
                state = State.Disconnected;
                PhotonServer.Fire("OnFailedToConnectToPhoton", b => b.OnFailedToConnectToPhoton(cause));
                PhotonServer.Fire("OnDisconnectedFromPhoton", b => b.OnDisconnectedFromPhoton());
                return;
            }
            state = State.OnMaster;
            PhotonServer.Fire("OnConnectedToPhoton", b => b.OnConnectedToPhoton());
            EnterMaster();
        });
        return true;
    }

    // On the master server PUN joins the lobby when autoJoinLobby is set and only then reports
    // OnJoinedLobby; otherwise it reports OnConnectedToMaster.
    static void EnterMaster()
    {
        state = State.OnMaster;
        if (autoJoinLobby)
        {
            state = State.InLobby;
            PhotonServer.Fire("OnJoinedLobby", b => b.OnJoinedLobby());
        }
        else
        {
            PhotonServer.Fire("OnConnectedToMaster", b => b.OnConnectedToMaster());
        }
    }

    static bool OnMasterServer(string operation)
    {
        if (state == State.OnMaster || state == State.InLobby)
        {
            return true;
        }
        Debug.LogError("PUN: " + operation + " failed. Client is not on Master Server or not yet ready to call operations.");
        return false;
    }

    public static bool JoinRandomRoom()
    {
        if (!OnMasterServer("JoinRandomRoom"))
        {
            return false;
        }
        PhotonServer.Post(() =>
        {
            if (!OnMasterServer("JoinRandomRoom"))
            {
                return;
            }
            Room found = PhotonServer.rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && r.HasSpace);
            if (found == null)
            {
                object[] codeAndMsg = { (short)32760, "No match found" };
                PhotonServer.Fire("OnPhotonRandomJoinFailed", b => b.OnPhotonRandomJoinFailed(codeAndMsg));
                return;
            }
            Enter(found, false);
        });
        return true;
    }

    /// <summary>
    /// typedLobby is ignored, and only MaxPlayers, IsOpen and IsVisible are taken from the options;
    /// in PUN the room is listed in the given lobby, and further options such as custom properties
    /// apply.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!OnMasterServer("CreateRoom"))
        {
            return false;
        }
        RoomOptions options = roomOptions ?? new RoomOptions();
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        PhotonServer.Post(() =>
        {
            if (!OnMasterServer("CreateRoom"))
            {
                return;
            }
            if (PhotonServer.FindRoom(name) != null)
            {
                object[] codeAndMsg = { (short)32766, "A game with the specified id already exists." };
                PhotonServer.Fire("OnPhotonCreateRoomFailed", b => b.OnPhotonCreateRoomFailed(codeAndMsg));
                return;
            }
            Room created = new Room { Name = name, MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible };
            PhotonServer.rooms.Add(created);
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!OnMasterServer("JoinRoom"))
        {
            return false;
        }
        PhotonServer.Post(() =>
        {
            if (!OnMasterServer("JoinRoom"))
            {
                return;
            }
            Room found = PhotonServer.FindRoom(roomName);
            object[] codeAndMsg = found == null ? new object[] { (short)32758, "Game does not exist" }
                : !found.IsOpen ? new object[] { (short)32764, "Game closed" }
                : !found.HasSpace ? new object[] { (short)32765, "Game full" }
                : null;
            if (codeAndMsg != null)
            {
                PhotonServer.Fire("OnPhotonJoinRoomFailed", b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                return;
            }
            Enter(found, false);
        });
        return true;
    }

    static void Enter(Room target, bool created)
    {
        target.players.Add(player);
        player.ID = ++target.lastActorNumber;
        room = target;
        state = State.InRoom;
        if (created)
        {
            PhotonServer.Fire("OnCreatedRoom", b => b.OnCreatedRoom());
        }
        PhotonServer.Fire("OnJoinedRoom", b => b.OnJoinedRoom());
    }

    // Takes this client out of its room on the server; a room left empty is gone.
    static void ExitRoom()
    {
        if (room != null)
        {
            room.players.Remove(player);
            if (room.PlayerCount == 0)
            {
                PhotonServer.rooms.Remove(room);
            }
        }
        room = null;
        player.ID = -1;
    }

    // After leaving, PUN goes back to the master server, a round trip later.
    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("PUN: LeaveRoom() failed: not in a room.");
            return false;
        }
        state = State.Leaving;
        PhotonServer.Post(() =>
        {
            ExitRoom();
            PhotonServer.Fire("OnLeftRoom", b => b.OnLeftRoom());
            PhotonServer.Post(() =>
            {
                if (state == State.Leaving)
                {
                    EnterMaster();
                }
            });
        });
        return true;
    }

    public static void Disconnect()
    {
        if (state == State.Disconnected)
        {
            return;
        }
        ExitRoom();
        state = State.Disconnected;
        PhotonServer.DropPending();
        PhotonServer.Post(() => PhotonServer.Fire("OnDisconnectedFromPhoton", b => b.OnDisconnectedFromPhoton()));
    }

    // With automaticallySyncScene the master's level would also be set in the room for the others
    // to follow; there are no others.
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    /// <summary>
    /// group and data are ignored here, while in PUN they set the group of the new views and their
    /// instantiationData, and the instantiation is sent to the other players in the room.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        if (!inRoom)
        {
            Debug.LogError("PUN: failed to Instantiate prefab " + prefabName + ". Client should be in a room.");
            return null;
        }
        return InstantiateWithViews(prefabName, position, rotation, player.ID);
    }

    /// <summary>
    /// group and data are ignored here as well.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("PUN: failed to InstantiateSceneObject prefab " + prefabName + ". Client is not the MasterClient in this room.");
            return null;
        }
        return InstantiateWithViews(prefabName, position, rotation, 0);
    }

    static GameObject InstantiateWithViews(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PUN: failed to Instantiate prefab " + prefabName + ". Verify the prefab is in a Resources folder.");
            return null;
        }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>();
        if (views.Length == 0)
        {
            Debug.LogError("PUN: failed to Instantiate prefab " + prefabName + ". It must have a PhotonView component.");
            return null;
        }
        // As PUN does, the new ids are set on the prefab while it is copied, so the copy has them
        // when it wakes.
        int[] kept = views.Select(v => v.viewID).ToArray();
        try
        {
            foreach (PhotonView view in views)
            {
                view.viewID = PhotonView.AllocateViewID(ownerId);
            }
            return UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
        }
        finally
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].viewID = kept[i];
            }
        }
    }

    /// <summary>
    /// sendReliable is ignored, and ReceiverGroup.Others, the default, reaches no one because no
    /// other client is in the room; in PUN the event goes to the other players, reliably or not as
    /// asked.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (!inRoom || eventCode >= 200)
        {
            Debug.LogWarning("PUN: RaiseEvent() failed: it needs a room and an event code below 200.");
            return false;
        }
        // Default options send to the others only.
        ReceiverGroup receivers = options == null ? ReceiverGroup.Others : options.Receivers;
        if (receivers == ReceiverGroup.All || receivers == ReceiverGroup.MasterClient && isMasterClient)
        {
            int senderId = player.ID;
            PhotonServer.Post(() =>
            {
                if (OnEventCall != null)
                {
                    OnEventCall(eventCode, eventContent, senderId);
                }
            });
        }
        return true;
    }

    internal static void ResetClient()
    {
        state = State.Disconnected;
        room = null;
        player = new PhotonPlayer(-1, "");
        OnEventCall = null;
        autoJoinLobby = true;
        automaticallySyncScene = false;
        logLevel = PhotonLogLevel.ErrorsOnly;
    }
}

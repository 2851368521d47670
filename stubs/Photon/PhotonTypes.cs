// Stand-in for Photon PUN classic: the small types and enums of the client API.
using System.Collections.Generic;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string NickName { get; set; }

    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }
}

// A room on the stand-in server. Setting IsOpen or IsVisible changes it on the server at once.
public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int lastActorNumber;

    public string Name { get; internal set; }
    public int MaxPlayers { get; set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public int PlayerCount { get { return players.Count; } }

    // MaxPlayers 0 means no limit, as in PUN.
    internal bool HasSpace { get { return MaxPlayers == 0 || players.Count < MaxPlayers; } }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
}

public class TypedLobby
{
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;

    // A new instance each time, so callers may change it freely.
    public static RaiseEventOptions Default { get { return new RaiseEventOptions(); } }
}

public enum ReceiverGroup
{
    Others = 0,
    All = 1,
    MasterClient = 2
}

public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}

public enum DisconnectCause
{
    DisconnectByServerUserLimit = 1042,
    ExceptionOnConnect = 1023,
    DisconnectByServerTimeout = 1041,
    DisconnectByServerLogic = 1043,
    Exception = 1026,
    InvalidAuthentication = 32767,
    MaxCcuReached = 32757,
    InvalidRegion = 32756,
    SecurityExceptionOnConnect = 1022,
    DisconnectByClientTimeout = 1040,
    InternalReceiveException = 1039,
    AuthenticationTicketExpired = 32753
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute
{
}

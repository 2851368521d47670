/// <summary>
/// Connection lifecycle states, with explicit numeric values from 0 to 4.
/// </summary>
public enum ConnectionState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3,
        InitializingApplication = 4
    }

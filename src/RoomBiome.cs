/// <summary>
/// The settings a room layout can appear in.
/// </summary>
public enum RoomBiome
{
    DUNGEON,
    CAVE,
    CRYPT
}

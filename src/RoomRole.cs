/// <summary>
/// What a room is for: an ordinary room of enemies, or the boss room that ends the race.
/// </summary>
public enum RoomRole
{
    NORMAL,
    BOSS
}

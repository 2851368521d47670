using UnityEngine;

/// <summary>
/// Data asset for one room, created from the Dungeon/Room menu.
/// </summary>
[CreateAssetMenu(menuName = "Dungeon/Room")]
public class RoomLayout : ScriptableObject
{
    //There shouldn't be two rooms with the same id.
    public string internalname;

    public string prefabPath;

    public RoomRole role;
    public RoomBiome[] viableBiomes;

    public int minEnemies;
    public int maxEnemies;

    public float roomLength;
}

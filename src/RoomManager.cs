/*
 * Creates each player's chain of encounters, one per room layout, on the master client or in an AI
 * game; elsewhere the table stays empty. Both players get the same enemy count and role per room,
 * while spawn positions are picked separately for each. GetNextEncounter then returns a player's
 * first unfinished encounter in layout order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RoomManager : MonoBehaviour
{
    private Dictionary<int, List<Encounter>> encounters;

    // The points where encounters are spawned on the board.
    public EncounterPoint[] myEncounterPoints;
    public EncounterPoint[] theirEncounterPoints;

    public RoomLayout[] roomLayouts;

	public Encounter GetNextEncounter(int playerId)
    {
		// LINQ First throws when every encounter for the player is complete or the id has no
		// entry.
		return encounters[playerId].First(x => !x.isComplete);
    }

    public void SpawnEncounters(int myPlayerID, int theirPlayerID) {
        encounters = new Dictionary<int, List<Encounter>>();

        if(GameSceneManager.instance.isAIGame || PhotonNetwork.isMasterClient)
        {
            List<Encounter> myEncounters = new List<Encounter>();
            List<Encounter> theirEncounters = new List<Encounter>();

            // Both point arrays need at least as many entries as roomLayouts.
            for(int i = 0; i < roomLayouts.Length; i++)
            {
                // The int overload of Random.Range excludes the maximum, hence the +1.
                int encounterSize = Random.Range(roomLayouts[i].minEnemies, roomLayouts[i].maxEnemies + 1);

                myEncounters.Add(SpawnEncounter(encounterSize, roomLayouts[i].role, myEncounterPoints[i]));
                theirEncounters.Add(SpawnEncounter(encounterSize, roomLayouts[i].role, theirEncounterPoints[i]));
            }

            encounters.Add(myPlayerID, myEncounters);
            encounters.Add(theirPlayerID, theirEncounters);
        }
    }

    /// <summary>
    /// Picks numEnemies distinct spawn points without replacement, so numEnemies must not exceed
    /// the point count. With 4 points and 2 enemies: indexes [0,1,2,3], pick 2 leaves [0,1,3], then
    /// pick 0, giving points 2 and 0.
    /// </summary>
    private Encounter SpawnEncounter(int numEnemies, RoomRole role, EncounterPoint encounterPoint)
    {
        Encounter encounterInstance = Instantiate(Resources.Load<GameObject>("prefabs/Encounter"), encounterPoint.encounterPoint.position, Quaternion.identity).GetComponent<Encounter>();

        List<int> allEnemyIndexes = new List<int>();
        for (int j = 0; j < encounterPoint.enemyPoints.Length; j++)
        {
            allEnemyIndexes.Add(j);
        }
        Transform[] spawnPoints = new Transform[numEnemies];
        for (int j = 0; j < numEnemies; j++)
        {
            int chosenIndex = allEnemyIndexes[Random.Range(0, allEnemyIndexes.Count)];
            allEnemyIndexes.Remove(chosenIndex);
            spawnPoints[j] = encounterPoint.enemyPoints[chosenIndex];
        }

        // Only a BOSS role spawns a boss encounter.
        encounterInstance.SpawnEnemies(role == RoomRole.BOSS, spawnPoints);

        return encounterInstance;
    }
}

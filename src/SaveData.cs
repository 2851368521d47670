/*
 * Keeps the player's progress as one live SaveData, built either by copying a starting asset or by
 * reading savedata.json, and writes it back out as JSON. Initialize or LoadFromJSON has to run
 * before Instance is used, and each one replaces Instance with a new object instead of editing the
 * old one. SaveToJSON stamps VERSION into PlayerPrefs, and IsCurrentVersion compares against that
 * stamp. A missing key reads as 0, so a player who has never saved counts as out of date.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The player's progress: ability levels, the loadout and which tutorials were seen. The asset
/// holds the starting values; the live copy is Instance, saved to savedata.json.
/// </summary>
[CreateAssetMenu()]
public class SaveData : ScriptableObject
{
    // Raise when the file format changes, so older files are replaced by a fresh start.
    const int VERSION = 1;
    const string VERSION_KEY = "savedata_version";

    public static SaveData Instance { get; private set; }

    public static string SavePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "savedata.json");
        }
    }

    public AbilityLevel[] startingLevels;
    public string[] currentLoadout;
    public bool seenTutorialMainMenu;
    public bool seenTutorialInMatch;
    public bool seenTutorialAbilities;

    /// <summary>
    /// Keyed by ability internal name. Initialize fills it from startingLevels, so if the same
    /// internalname appears twice, the later entry's level wins.
    /// </summary>
    public Dictionary<string, int> abilityLevels = new Dictionary<string, int>();

    public static bool IsCurrentVersion()
    {
        return PlayerPrefs.GetInt(VERSION_KEY, 0) == VERSION;
    }

    /// <summary>
    /// Makes a copy of the starting data the live save, so the asset itself never changes.
    /// </summary>
    public static void Initialize(SaveData startingData)
    {
        SaveData data = CreateInstance<SaveData>();
        if (startingData.startingLevels != null)
        {
            foreach (AbilityLevel level in startingData.startingLevels)
            {
                // Indexer assignment rather than Add, so a repeated name overwrites instead of
                // throwing.
                data.abilityLevels[level.internalname] = level.level;
            }
        }
        // Cloned so that changing the live loadout never touches the asset's array. A null loadout
        // becomes an empty array, which gives SaveToJSON an array to iterate.
        data.currentLoadout = startingData.currentLoadout == null ? new string[0] : (string[])startingData.currentLoadout.Clone();
        data.seenTutorialMainMenu = startingData.seenTutorialMainMenu;
        data.seenTutorialInMatch = startingData.seenTutorialInMatch;
        data.seenTutorialAbilities = startingData.seenTutorialAbilities;
        Instance = data;
    }

    public static void LoadFromJSON()
    {
        JSONNode root = JSON.Parse(File.ReadAllText(SavePath));
        SaveData data = CreateInstance<SaveData>();

        foreach (KeyValuePair<string, JSONNode> pair in root["abilityLevels"])
        {
            data.abilityLevels[pair.Key] = pair.Value.AsInt;
        }

        JSONNode loadout = root["currentLoadout"];
        // Sized from the saved count so the loadout keeps its saved order and length. For example,
        // a file with three names gives a three-slot array.
        data.currentLoadout = new string[loadout.Count];
        for (int i = 0; i < loadout.Count; i++)
        {
            data.currentLoadout[i] = loadout[i].Value;
        }

        data.seenTutorialMainMenu = root["seenTutorialMainMenu"].AsBool;
        data.seenTutorialInMatch = root["seenTutorialInMatch"].AsBool;
        data.seenTutorialAbilities = root["seenTutorialAbilities"].AsBool;
        Instance = data;
    }

    public void SaveToJSON()
    {
        JSONObject root = new JSONObject();

        JSONObject levels = new JSONObject();
        foreach (KeyValuePair<string, int> pair in abilityLevels)
        {
            levels.Add(pair.Key, pair.Value);
        }
        root.Add("abilityLevels", levels);

        JSONArray loadout = new JSONArray();
        foreach (string abilityName in currentLoadout)
        {
            loadout.Add(abilityName);
        }
        root.Add("currentLoadout", loadout);

        root.Add("seenTutorialMainMenu", seenTutorialMainMenu);
        root.Add("seenTutorialInMatch", seenTutorialInMatch);
        root.Add("seenTutorialAbilities", seenTutorialAbilities);

        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        File.WriteAllText(SavePath, root.ToString());
        // The version is stamped only after the file write returns, so the marker is never set for
        // a file that failed to write.
        PlayerPrefs.SetInt(VERSION_KEY, VERSION);
        PlayerPrefs.Save();
    }
}

[Serializable]
public class AbilityLevel
{
    public string internalname;
    public int level;
}

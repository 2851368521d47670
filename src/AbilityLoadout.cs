/*
 * Asset holding a list of ability name strings for one loadout.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balancing/Loadout")]
public class AbilityLoadout : ScriptableObject
{
     public string[] abilities;
}

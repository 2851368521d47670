/*
 * Balancing asset holding an editable array of integer values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Balancing/Curve")]
public class Curve : ScriptableObject
{
    public int[] values;
}

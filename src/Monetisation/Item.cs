using UnityEngine;

namespace Monetisation
{
    /// <summary>
    /// Anything the inventory counts: currencies, chests, ability cards and cosmetics. Items are
    /// known by their asset name, which is also how they are saved.
    /// </summary>
    [CreateAssetMenu(menuName = "Monetisation/Item")]
    public class Item : ScriptableObject
    {
    }
}

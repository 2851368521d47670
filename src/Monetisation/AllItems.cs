using UnityEngine;

namespace Monetisation
{
    /// <summary>
    /// Every item in the game, loaded from Resources/AllItems; saved item names are looked up here.
    /// </summary>
    [CreateAssetMenu(menuName = "Monetisation/All Items")]
    public class AllItems : ScriptableObject
    {
        static AllItems instance;

        public static AllItems Instance
        {
            get
            {
                if (!instance)
                {
                    instance = Resources.Load<AllItems>("AllItems");
                }
                return instance;
            }
        }

        public Item[] items;
    }
}

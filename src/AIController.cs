/*
 * Drives a computer-controlled player by cycling random cards. Setup draws six different abilities
 * from the Resources "abilities" folder into a deck and then deals handSize of them into the hand.
 * Update does nothing until the initialised flag is set. After that, each frame Update holds one
 * chosen hand card and plays it through the Player once the Player allows it. TriggerAbility swaps
 * the played card for a random deck card. GetRandomName is a separate static helper.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIController : MonoBehaviour
{
    private Player myPlayer;

    /// <summary>
    /// Hand and deck together hold the six cards drawn in Setup, and cards only ever move between
    /// these two lists.
    /// </summary>
    private List<Ability> hand;
    private List<Ability> deck;

    /// <summary>
    /// This card is kept across frames until the Player allows it, so the AI waits on one card
    /// instead of switching.
    /// </summary>
    private Ability chosenAbility;

    /// <summary>
    /// Stops Update from reading hand or myPlayer before Setup has filled them.
    /// </summary>
    private bool initialised = false;

    public void Setup(Player player)
    {
        myPlayer = player;

        deck = new List<Ability>();
        hand = new List<Ability>();

        var candidates = new List<Ability>(Resources.LoadAll<Ability>("abilities"));
        // Fewer than six assets leaves candidates empty, and Random.Range(0, 0) returns 0, so
        // indexing it throws.
        for (int i = 0; i < 6; ++i)
        {
            var ability = candidates[Random.Range(0, candidates.Count)];
            if (ability != null)
            {
                deck.Add(ability);
                // Removing each pick from the candidates makes the six deck cards distinct.
                candidates.Remove(ability);
            }
        }
		
		CreateStartingHand();

        initialised = true;
    }

    public void CreateStartingHand()
    {
        for (int i = 0; i < GameManager.instance.balancing.playerStats.handSize; i++)
        {
            // Each draw takes the card out of the deck, so the deck shrinks by handSize and no
            // card is dealt twice.
            var ability = deck[Random.Range(0, deck.Count)];

            deck.Remove(ability);
            hand.Add(ability);
        }
    }

    private void Update()
    {
        if(!initialised)
        {
            return;
        }

        if(chosenAbility == null)
        {
            chosenAbility = hand[Random.Range(0, hand.Count)];
        }

        // Returning here keeps the same card, so the AI retries it every frame until it becomes
        // playable.
        if(!myPlayer.CanTriggerAbility(chosenAbility))
        {
            return;
        }

        TriggerAbility();
    }
        
    private void TriggerAbility()
    {
        myPlayer.TriggerAbility(chosenAbility);
        hand.Remove(chosenAbility);

        // The replacement is drawn before the played card goes back into the deck, so the AI never
        // redraws the card it just played.
        var newAbility = deck[Random.Range(0, deck.Count)];
        deck.Add(chosenAbility);
        deck.Remove(newAbility);
        hand.Add(newAbility);

        // Picks the next card immediately.
        chosenAbility = hand[Random.Range(0, hand.Count)];
    }

    private static readonly string[] names = new string[] {
        "tinlanternfox", "Wendel", "q8zz", "mooplet", "bluewaffle", "rabbitsfootampney", "indicesbookmark", "porthover", "thawbirk", "aerobicscenozoic", "particlesniobium", "shergarprovidence", "rockettrapped", "rodsimpatient", "smalloysters", "mistydallas", "stirrerliberated", "chubbygair", "argonresources", "campsiemadly", "semlazina", "becruxshrike", "foyersfrothy", "fesnyingtail", "brewsterdongguan", "wekivadial", "brickjasmine", "racketprivate", "maledumpy", "bundevaragrudie", "outlandishfrustrated", "deepdalebearded", "forceplexington", "islandfartlek", "newtonbag", "missland", "ducatsdoor", "centaursloanan", "recentglen", "levensecondary", "huntspillcritical", "maileragreeable", "scansresidual", "irateorella", "sleuthgleaming", "boulangereadios", "girlporkchop", "orrinpaperclip", "venogramscandium", "hawseholebundle", "solarbeef", "abbypharmacist", "snarlingdopey", "lucygranitic", "towelextracts", "gwenfroperegrine", "complainedcascaded", "forgetblister", "fussysuppliers", "swaychortle", "carnedddarkened", "gainsiblings", "tonylevi", "lesionsaromatic", "mesozoicrhiconich", "practicalistanbul", "adorableutter", "angolanflint", "roskhillentire", "whomdisastrous", "orchygent", "coperniciumleo",
    };

    public static string GetRandomName()
    {
        // Random.Range with int bounds excludes the upper bound, so the index falls from 0 to
        // names.Length - 1.
        return names[Random.Range(0, names.Length)];
    }
}

/*
 * Keeps the player's ability deck: a deck list built from the saved loadout, a hand of ability
 * cards dealt from it, and one previewed next ability. Start fills the deck, so it must run before
 * SetPlayer, which hooks the mana UI to the player and then deals the starting hand. Each played
 * card goes back into the deck through RequestNewAbility, which hands out the preview and then
 * draws a new one, so the card just played can become the next preview at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AbilityManager : MonoBehaviour
{
    [SerializeField] private Transform abilityBar;
    [SerializeField] private Text manaCountText;
    [SerializeField] private Slider manaBar;
    [SerializeField] private Transform manaNodes;

    [SerializeField] private Image nextAbilityIcon;

    public AbilityTrigger abilityTrigger;

    private Player myPlayer;

    private List<Ability> deck;
    private List<Ability> discard;
    private Ability nextAbility;

    // Use this for initialization
    void Start()
    {
        deck = new List<Ability>();
        discard = new List<Ability>();

        foreach (var abilityName in SaveData.Instance.currentLoadout)
        {
            // Saved names with no matching asset in the abilities resources folder are left out of
            // the deck.
            var ability = Resources.LoadAll<Ability>("abilities").FirstOrDefault(x => x.internalname == abilityName);
            if(ability != null)
                deck.Add(ability);
        }
    }

    public void CreateStartingHand()
    {
        for (int i = 0; i < GameManager.instance.balancing.playerStats.handSize; i++)
        {
            GameObject abilityUIGO = Instantiate(Resources.Load<GameObject>("AbilityUI"), abilityBar);
            // Each card is drawn at a random index and removed, so the deck must hold at least
            // handSize plus one abilities to cover the hand and the preview.
            Ability ability = deck[Random.Range(0, deck.Count)];
            deck.Remove(ability);
            abilityUIGO.GetComponent<AbilityUI>().Link(ability);
        }

        SetNextAbility();
    }

    public void SetPlayer(Player mine)
    {
        myPlayer = mine;

        myPlayer.manaText = manaCountText;
        myPlayer.manaProgress = manaBar;

        // One mana node image is created for each point of the maximum mana pool.
        Image[] manaNodesImages = new Image[GameManager.instance.balancing.playerStats.maximumManaPool];
        for (int i = 0; i < GameManager.instance.balancing.playerStats.maximumManaPool; i++)
        {
            GameObject manaNode = Instantiate(Resources.Load<GameObject>("ManaNode"), manaNodes);
            manaNodesImages[i] = manaNode.GetComponent<Image>();
        }
        myPlayer.manaNodes = manaNodesImages;

        CreateStartingHand();
    }

    public Ability RequestNewAbility(Ability oldAbility)
    {
        ReturnAbility(oldAbility);

        // The old card is already back in the deck before the new preview is drawn.
        var ret = nextAbility;
        SetNextAbility();
        return ret;
    }

    private void SetNextAbility()
    {
        nextAbility = deck[Random.Range(0, deck.Count)];
        deck.Remove(nextAbility);

        nextAbilityIcon.sprite = nextAbility.icon;
    }

    public void ReturnAbility(Ability ability)
    {
        deck.Add(ability);
    }
}

/*
 * Hands out the end-of-game reward and shows the game-over screen. Start fills a score table with
 * every ranking at zero, so AddRankingEntry can index any ranking without a missing key.
 * GiveVictoryReward adds gold and an optional chest to the inventory, saves it, sets the result
 * panels and music, and after three seconds ShowVictoryScreen disconnects and starts the game-over
 * animation. Instance is assigned in Start, so it is null before then.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using SimpleJSON;
using Monetisation;

public class RewardManager : MonoBehaviour
{
    /* Singleton */
    public static RewardManager Instance { get; private set; }

    public Item victoryChest;
    public Item gold;

    /* Rewards generated during the game */
    private bool giveChest = false;

    /* Keep track of score per ranking */
    private Dictionary<AbilityRanking, int> earnedRankings;

    // Use this for initialization
    private void Start()
    {
        /* Singleton */
        Instance = this;

        earnedRankings = new Dictionary<AbilityRanking, int>();
        foreach (AbilityRanking value in Enum.GetValues(typeof(AbilityRanking)))
        {
            earnedRankings.Add(value, 0);
        }
    }

    public void AddRankingEntry(AbilityRanking ranking, int score)
    {
        earnedRankings[ranking] = earnedRankings[ranking] + score;
    }

    public void GiveVictoryReward(bool giveChest)
    {
        int goldReward = 0;
        bool chestReward = false;

        /* Win/loss reward */
        if (Inventory.Instance != null)
        {
            // The 150 gold is shown only if the inventory accepts it; otherwise the label shows 0.
            goldReward = Inventory.Instance.TryAddItems(gold, 150) ? 150 : 0;

            if (giveChest)
            {
                chestReward = Inventory.Instance.TryAddItem(victoryChest);
            }

            Inventory.Instance.SaveToJSON();
        }

        SessionManager.instance.goldCount.text = goldReward.ToString();
        // Panels follow the giveChest argument, not whether the chest was actually added.
        SessionManager.instance.gameOverChest.SetActive(giveChest);

        SessionManager.instance.gameOverDefeat.SetActive(!giveChest);
        SessionManager.instance.gameOverVictory.SetActive(giveChest);

        this.giveChest = giveChest;

        MusicMaker.instance.Play(giveChest ? "WS_CombatMusic_02_WinSting_01" : "WS_CombatMusic_02_LoseSting_02_v2", false);

        // Invoked by name, so the string must match the method; the stored giveChest field tells
        // ShowVictoryScreen which animation variant to use.
        Invoke("ShowVictoryScreen", 3f);
    }

    public void ShowVictoryScreen()
    {
        GameSceneManager.instance.Disconnect();
        SessionManager.instance.gameOverScreen.SetActive(true);
        SessionManager.instance.gameOverAnim.SetBool("hasChest", giveChest);
        SessionManager.instance.gameOverAnim.SetTrigger("start");
    }

    public enum AbilityRanking
    {
        MISS, GOOD, GREAT, PERFECT
    }
}

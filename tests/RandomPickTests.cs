/*
 * Checks through a named Play session that random picks over integer ranges reach the top value as
 * well as the bottom. Over forty AI equipment rolls every icon index must stay in 0 to 2 and index
 * 2 must appear. Over ten spawned rooms, non-boss encounters must span sizes 1 to 3.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Random picks over int ranges reach their last entry (the top of Random.Range is excluded).
/// </summary>
public class RandomPickTests
{
    [Fact]
    public void AIEquipmentUsesEveryIcon()
    {
        using var play = new Play().Named();
        var picks = Enumerable.Range(0, 40).SelectMany(x => SessionManager.GenerateRandomEquipment().Values).ToList();
        // Forty rolls, each giving several values, make missing index 2 by chance very unlikely,
        // so its absence points to an excluded top value.
        Assert.Contains(2, picks);
        Assert.All(picks, x => Assert.InRange(x, 0, 2));
    }

    [Fact]
    public void EncountersReachTheirLargestSize()
    {
        using var play = new Play().Named();
        play.Race();
        for (int i = 0; i < 10; i++)
        {
            SessionManager.instance.roomManager.SpawnEncounters(1, -1);
        }
        // Boss encounters are left out, so only rolled room sizes count toward the minimum and
        // maximum.
        var sizes = Object.FindObjectsOfType<Encounter>().Where(x => !x.bossEncounter).Select(x => x.enemies.Count).ToList();
        Assert.Equal(3, sizes.Max());
        Assert.Equal(1, sizes.Min());
    }
}

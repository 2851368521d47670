using System;
using System.IO;
using System.Linq;
using Monetisation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The example host started on a fresh data folder with a seeded Random, driven by typed commands
/// as a player would, in simulated time.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Data;

    public Play(int seed = 7, string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "racing-game-test-" + Guid.NewGuid().ToString("N"));
        UnityEngine.Random.InitState(seed);
        Host.Start(Data);
    }

    public string Do(params string[] commands)
    {
        return string.Concat(commands.Select(Host.Do));
    }

    public string Text(string name, int n = 1)
    {
        var go = Host.Find(name, n);
        return go == null ? null : go.GetComponent<Text>().text;
    }

    public bool Shown(string name)
    {
        return Host.Find(name, 1) != null;
    }

    public GameObject Find(string name, int n = 1)
    {
        return Host.Find(name, n);
    }

    public Button Button(string name, int n = 1)
    {
        var go = Host.Find(name, n);
        return go == null ? null : go.GetComponent<Button>();
    }

    /// <summary>Past the splash to the title, with a nickname chosen in the first-run popup.</summary>
    public Play Named(string name = "Ann")
    {
        Do("wait 4", "type NicknameInput " + name, "tap PopupButton");
        return this;
    }

    /// <summary>Runs frames until the condition holds, failing after that much simulated time.</summary>
    public void Until(Func<bool> condition, float seconds = 150)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "timed out");
            Host.Frame();
        }
    }

    /// <summary>Play, the search falling back to the AI, the tutorial dismissed, the countdown run: racing.</summary>
    public void Race()
    {
        Do("tap Play");
        Until(() => SessionManager.instance && (Shown("TutorialOverlay") || Shown("CountdownPanel")), 40);
        if (Shown("TutorialOverlay"))
        {
            Do("tap TutorialOverlay");
        }
        Until(() => SessionManager.instance.myPlayer.GetAliveAndInPlay(), 10);
    }

    /// <summary>Runs the race until a boss kill gives the reward.</summary>
    public void Finish()
    {
        Until(() => SessionManager.instance.goldCount.text != "");
    }

    public static Item Item(string name)
    {
        return AllItems.Instance.items.First(x => x.name == name);
    }

    public static int Count(string item)
    {
        return Inventory.Instance.GetItemCount(Item(item));
    }

    public static Ability Ability(string name)
    {
        return Resources.LoadAll<Ability>("abilities").First(x => x.internalname == name);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(Data, true);
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity player's part: registers the prefabs and scenes, runs frames, delivers typed
/// input and prints what the screen shows. No game logic.
/// </summary>
public static class Host
{
    static readonly Dictionary<FloatingText, float> floatingSince = new Dictionary<FloatingText, float>();
    static readonly Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

    public static void Start(string dataPath)
    {
        Engine.Reset();
        PhotonServer.Reset();
        floatingSince.Clear();
        heard.Clear();
        if (!string.IsNullOrEmpty(dataPath))
        {
            System.IO.Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
        }
        Prefabs.Register();
        Engine.RegisterScene("Splash", Scenes.Splash);
        Engine.RegisterScene("Title", Scenes.Title);
        Engine.RegisterScene("Game", Scenes.Game);
        SceneManager.LoadScene("Splash");
        Frame();
    }

    /// <summary>One frame, plus the animation event that ends each floating text after a second.</summary>
    public static void Frame()
    {
        Engine.Frame();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<FloatingText>())
        {
            if (!floatingSince.ContainsKey(text))
            {
                floatingSince[text] = Time.time;
            }
            else if (Time.time - floatingSince[text] >= 1f)
            {
                floatingSince.Remove(text);
                text.FinishedAnimation();
            }
        }
    }

    public static void Wait(float seconds)
    {
        float end = Time.time + seconds - 0.001f;
        while (Time.time < end)
        {
            Frame();
        }
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public static string Do(string line)
    {
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        string output = "";
        switch (parts[0])
        {
            case "tap":
                output = Tap(parts.Length > 1 ? parts[1] : "", parts.Length > 2 ? int.Parse(parts[2]) : 1);
                break;
            case "hold":
                output = Hold(parts[1], Number(parts[2]));
                break;
            case "type":
                var field = Find(parts[1], 1);
                if (field == null || !field.GetComponent<InputField>()) return "no active input field " + parts[1] + "\n";
                field.GetComponent<InputField>().text = parts.Length > 2 ? parts[2] : "";
                break;
            case "toggle":
                var toggle = Find(parts[1], 1);
                if (toggle == null || !toggle.GetComponent<Toggle>()) return "no active toggle " + parts[1] + "\n";
                toggle.GetComponent<Toggle>().isOn = !toggle.GetComponent<Toggle>().isOn;
                break;
            case "swipe":
                Swipe(Number(parts[1]));
                break;
            case "wait":
                Wait(Number(parts[1]));
                break;
            case "screen":
                output = Screen();
                break;
            case "quit":
                PlayerPrefs.Save();
                return "";
            default:
                return "unknown command: " + parts[0] + "\n";
        }
        Frame();
        return output;
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>The n-th active object of that name, in hierarchy order.</summary>
    public static GameObject Find(string name, int n)
    {
        return Visible().Where(x => x.name == name).Skip(n - 1).FirstOrDefault();
    }

    static string Tap(string name, int n)
    {
        var target = Find(name, n);
        if (target == null)
        {
            return "no active object " + name + (n > 1 ? " " + n : "") + "\n";
        }
        Press(target, true);
        Press(target, false);
        var button = target.GetComponent<Button>();
        if (button && button.interactable && button.enabled)
        {
            button.onClick.Invoke();
        }
        return "";
    }

    static void Press(GameObject target, bool down)
    {
        foreach (var component in target.GetComponents<Component>())
        {
            if (down && component is IPointerDownHandler)
            {
                ((IPointerDownHandler)component).OnPointerDown(new PointerEventData());
            }
            if (!down && component is IPointerUpHandler)
            {
                ((IPointerUpHandler)component).OnPointerUp(new PointerEventData());
            }
        }
    }

    /// <summary>Presses, shows the screen while held, then releases.</summary>
    static string Hold(string name, float seconds)
    {
        var target = Find(name, 1);
        if (target == null)
        {
            return "no active object " + name + "\n";
        }
        Press(target, true);
        Wait(seconds);
        string shown = Screen();
        Press(target, false);
        return shown;
    }

    /// <summary>A mouse drag of dx pixels across the middle of the screen.</summary>
    static void Swipe(float dx)
    {
        var start = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
        Input.SetMouse(start, true);
        Frame();
        for (int i = 1; i <= 5; i++)
        {
            Input.SetMouse(start + new Vector3(dx * i / 5f, 0, 0), true);
            Frame();
        }
        Input.SetMouse(start + new Vector3(dx, 0, 0), false);
    }

    /// <summary>Active objects, roots in creation order, each followed by its children.</summary>
    static IEnumerable<GameObject> Visible()
    {
        var result = new List<GameObject>();
        foreach (var root in Engine.Objects.Where(x => x.transform.parent == null).ToList())
        {
            Walk(root.transform, result);
        }
        return result;
    }

    static void Walk(Transform transform, List<GameObject> result)
    {
        if (!transform.gameObject.activeSelf)
        {
            return;
        }
        result.Add(transform.gameObject);
        for (int i = 0; i < transform.childCount; i++)
        {
            Walk(transform.GetChild(i), result);
        }
    }

    /// <summary>What a player would see and hear: texts, controls, bars, the characters' looks and sounds.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (var go in Visible())
        {
            var text = go.GetComponent<Text>();
            if (text && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                screen.AppendLine(go.name + ": " + text.text.Replace("\n", " / "));
            }
            var button = go.GetComponent<Button>();
            if (button)
            {
                screen.AppendLine("[" + go.name + "] " + (button.interactable ? "enabled" : "disabled"));
            }
            var toggle = go.GetComponent<Toggle>();
            if (toggle)
            {
                screen.AppendLine("[" + go.name + "] " + (toggle.isOn ? "on" : "off"));
            }
            var input = go.GetComponent<InputField>();
            if (input)
            {
                screen.AppendLine("[" + go.name + "] \"" + input.text + "\"");
            }
            var slider = go.GetComponent<Slider>();
            if (slider)
            {
                screen.AppendLine(go.name + ": " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            var image = go.GetComponent<Image>();
            if (image && image.fillAmount < 1f)
            {
                screen.AppendLine(go.name + " fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
            var animator = go.GetComponent<Animator>();
            if (animator && !go.GetComponent<CharacterVisuals>() && animator.GetBool("show"))
            {
                screen.AppendLine(go.name + " (shown)");
            }
            var visuals = go.GetComponent<CharacterVisuals>();
            if (visuals)
            {
                var worn = go.GetComponentsInChildren<Transform>().Where(x => x.parent == go.transform).Select(x => x.name);
                screen.AppendLine(go.name + " wears: " + string.Join(", ", worn));
            }
        }
        foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            int seen = heard.ContainsKey(source) ? heard[source] : 0;
            var sounds = source.played.Skip(seen).Select(x => x.name).ToList();
            heard[source] = source.played.Count;
            screen.AppendLine("audio " + source.gameObject.name + ": " + (source.isPlaying && source.clip ? "playing " + source.clip.name : "silent")
                + (sounds.Count > 0 ? "; heard " + string.Join(", ", sounds.Distinct()) : ""));
        }
        return screen.ToString();
    }
}

// Stand-in for Unity's services: Debug (console), PlayerPrefs (a JSON file), Application, Screen,
// Input (set by the host), Touch, and the attributes the game's scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);

        /// <summary>
        /// The context is ignored here; Unity links the console entry to that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);

        /// <summary>
        /// Warnings and errors print to standard output like Log, with no level marker, unlike
        /// Unity's console.
        /// </summary>
        public static void LogWarning(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message) => Console.Out.WriteLine(message);

        public static void LogError(object message, Object context) => LogError(message);
    }

    // Kept in persistentDataPath/playerprefs.json: read on first use, written by Save.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                }
                return store;
            }
        }

        internal static void Unload() => store = null;

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;

        // A key holds one type at a time, as in Unity.
        public static void SetInt(string key, int value)
        {
            Data.strings.Remove(key);
            Data.ints[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Data.ints.Remove(key);
            Data.strings[key] = value;
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    public static class Application
    {
        static string dataPath;

        // A folder under the user's home unless the host sets another; PlayerPrefs follow the folder.
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dungeon-game");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's persistentDataPath is read-only; here the host may set it, and a changed
            // path unloads the PlayerPrefs so the new folder's file is read next.
            set
            {
                if (value != dataPath)
                {
                    PlayerPrefs.Unload();
                }
                dataPath = value;
            }
        }

        public static void SetPersistentDataPath(string path) => persistentDataPath = path;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed starting size that only SetResolution changes; Unity reports the real screen or
        /// window.
        /// </summary>
        public static int width { get; private set; } = 576;

        public static int height { get; private set; } = 1024;

        /// <summary>
        /// The fullscreen flag is ignored here.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool pressed;
        static int pressFrame;
        static Touch[] touches = new Touch[0];

        // Stand-in only: the host moves the mouse and presses or releases button 0.
        public static void SetMouse(Vector3 position, bool pressed)
        {
            if (pressed && !Input.pressed)
            {
                pressFrame = Time.frameCount + 1;
            }
            mouse = position;
            Input.pressed = pressed;
        }

        // Stand-in only: the touches reported until the host sets others.
        public static void SetTouches(params Touch[] touches) => Input.touches = touches ?? new Touch[0];

        internal static void Clear()
        {
            mouse = Vector3.zero;
            pressed = false;
            pressFrame = 0;
            touches = new Touch[0];
        }

        public static Vector3 mousePosition => mouse;

        /// <summary>
        /// Only button 0 ever counts as held; Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && pressed;

        public static bool GetMouseButtonDown(int button) => button == 0 && pressed && Time.frameCount == pressFrame;

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }

        public string fileName { get; set; }

        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }
}

// Stand-in for the Unity engine's runtime services (Time, Input, Debug, Application, Screen,
// Camera, PlayerPrefs, Resources, attributes), written for this project from what the game's
// scripts call. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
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
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None,
        A,
        I,
        P,
        Escape
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount
        {
            get { return multiTouchEnabled ? Engine.touches.Count : Math.Min(1, Engine.touches.Count); }
        }

        public static Touch GetTouch(int index)
        {
            return Engine.touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keys.Contains(key);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Engine.Log.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.Log.WriteLine("Error: " + message);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { return Engine.PersistentDataPath; }
        }

        public static NetworkReachability internetReachability
        {
            get { return Engine.Reachability; }
        }

        /// <summary>
        /// Only logs the address, where Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("[OpenURL] " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here with a fixed default; Unity's Screen sizes are read-only and come from the
        /// display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            // Ignores whether the camera is enabled, unlike Unity, which returns only an enabled
            // camera tagged MainCamera.
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    if (go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }

        // Orthographic: the screen's height spans twice orthographicSize around the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Ignores rotation and perspective and passes p.z through unchanged; Unity treats p.z
            // as a distance in front of the camera.
            float unit = 2f * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    // Kept in a JSON file under persistentDataPath, so settings outlive a restart.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values == null || file != path)
                {
                    file = path;
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = null;
        }

        static void Set(string key, string value)
        {
            // Writes the whole file on every set, where Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        static string Get(string key)
        {
            return Values.TryGetValue(key, out string v) ? v : null;
        }

        public static bool HasKey(string key) { return Get(key) != null; }
        public static string GetString(string key) { return Get(key) ?? ""; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key) { int.TryParse(Get(key), out int v); return v; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }

        public static float GetFloat(string key)
        {
            float.TryParse(Get(key), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v);
            return v;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }

        public override string ToString()
        {
            return text;
        }
    }

    // Reads Resources/ shipped beside the game: a TextAsset gives the file's text; art, audio and
    // prefabs are blank placeholders named after a file that exists there; nothing there: null.
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static GameObject assets;

        public static Object Load(string path)
        {
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            if (files.Length == 0) return null;
            string file = files[0];
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // Each call builds a new TextAsset from the file, where Unity returns the same loaded
            // asset on repeated loads.
            if (typeof(T) == typeof(TextAsset) || (typeof(T) == typeof(Object) && (ext == ".json" || ext == ".txt")))
                return new TextAsset { name = name, text = File.ReadAllText(file) } as T;
            if (loaded.TryGetValue(file, out Object o) && o && o is T known) return known;
            Object made;
            if (typeof(T) == typeof(Texture2D)) made = new Texture2D(1, 1) { name = name };
            else if (typeof(T) == typeof(Sprite)) made = new Sprite { name = name };
            else if (typeof(T) == typeof(GameObject))
            {
                if (!assets)
                {
                    assets = new GameObject("[Resources]");
                    assets.SetActive(false);
                }
                var prefab = new GameObject(name);
                prefab.transform.SetParentInternal(assets.transform);
                made = prefab;
            }
            else made = new AudioClip { name = name };
            loaded[file] = made;
            return made as T;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The argument is dropped; Unity's attributes keep it in a public field for the Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

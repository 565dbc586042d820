// Stand-in for Unity's runtime services the project calls: Time, Input, Debug, PlayerPrefs (a JSON
// file), JsonUtility, Resources, assets, Camera, audio, Screen, Application, Physics, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds whatever timeScale holds, unlike Unity, where deltaTime is the
        /// scaled time since the previous frame and is 0 while timeScale is 0.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { None, Escape, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);

        internal static void Press(string key) =>
            down.Add(key.Length == 1 && char.IsDigit(key[0]) ? KeyCode.Alpha0 + (key[0] - '0') : Enum.Parse<KeyCode>(key, true));

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
        }

        internal static void Clear()
        {
            down.Clear();
            up.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Engine.ErrorCount++;
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>Keys kept in the JSON file named by the setting PLAYERPREFS_PATH (PlayerPrefs.json by default).</summary>
    public static class PlayerPrefs
    {
        private static JsonObject values;

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string p && p.Length > 0 ? p : "PlayerPrefs.json";

        private static JsonObject Values => values ??= File.Exists(FilePath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)) : new JsonObject();

        internal static void Reload() => values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? (int)Values[key] : defaultValue;
        public static string GetString(string key, string defaultValue = "") => HasKey(key) ? (string)Values[key] : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        /// <summary>
        /// Each SetInt, SetString and DeleteAll rewrites the whole file at once here, while Unity
        /// keeps changes in memory until Save is called or the application quits.
        /// </summary>
        private static void Set(string key, JsonNode value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, Values.ToJsonString());
    }

    /// <summary>Unity's field rules: public and [SerializeField] fields, no properties.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? string.Empty : Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            return (T)Read(JsonNode.Parse(json), typeof(T));
        }

        private static JsonNode Write(object value, Type t)
        {
            if (t == typeof(string)) return JsonValue.Create((string)value ?? string.Empty);
            if (t == typeof(bool)) return JsonValue.Create((bool)value);
            if (t.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            if (t.IsPrimitive) return JsonValue.Create(Convert.ToDouble(value));
            var element = SerializedFields.ElementType(t);
            if (element != null)
            {
                var array = new JsonArray();
                if (value != null) foreach (var item in (IEnumerable)value) array.Add(Write(item, element));
                return array;
            }
            var obj = new JsonObject();
            if (value == null) value = SerializedFields.New(t);
            foreach (var f in SerializedFields.Of(t)) obj[f.Name] = Write(f.GetValue(value), f.FieldType);
            return obj;
        }

        private static object Read(JsonNode node, Type t)
        {
            if (t == typeof(string)) return node?.GetValue<string>();
            if (t == typeof(bool)) return node.GetValue<bool>();
            if (t.IsEnum) return Enum.ToObject(t, node.GetValue<int>());
            if (t.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), t, CultureInfo.InvariantCulture);
            var element = SerializedFields.ElementType(t);
            if (element != null)
            {
                return SerializedFields.Collection(t, ((JsonArray)node)?.Select(n => Read(n, element)).ToList() ?? new List<object>());
            }
            var obj = SerializedFields.New(t);
            foreach (var f in SerializedFields.Of(t))
                if (node is JsonObject o && o.TryGetPropertyValue(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType));
            SerializedFields.FillDefaults(obj);
            return obj;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
            if (typeof(T) == typeof(GameObject)) return (T)(Object)Prefabs.LoadAsset(Path.Combine(folder, Path.GetFileName(path) + ".json"));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float nearClipPlane = 0.3f;
        public float fieldOfView = 60;

        /// <summary>
        /// Returns the first enabled camera of any tag, unlike Unity, which looks for an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>A plain perspective mapping: pixel x,y at depth z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3((p.x / Screen.width * 2 - 1) * halfWidth, (p.y / Screen.height * 2 - 1) * halfHeight, p.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// An empty body: nothing is played, unlike Unity, which plays the given clip once without
        /// replacing the source's own clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size of 1080 by 1920 pixels, unlike Unity, which reports the current
        /// window or device screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static ScreenOrientation orientation => ScreenOrientation.Portrait;
    }

    public static class Application
    {
        /// <summary>
        /// Only prints the address to the console, where Unity would hand it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    /// <summary>There is no physics world: nothing is ever hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            return false;
        }
    }

    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) => this.data = data;
        public bool isLoaded => data != null && data.loaded;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneData);

        public static void LoadScene(int index) => Engine.LoadScene(index, false);

        public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode) =>
            Engine.Queue(() => Engine.LoadScene(index, mode == LoadSceneMode.Additive));

        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.Queue(() => { if (scene.isLoaded) Engine.UnloadNow(scene.data); });
    }
}

namespace UnityEngine.XR
{
    /// <summary>
    /// The headset device stand-in: keeps which device is loaded and whether XR is on. As in Unity, a
    /// device asked for is loaded at the end of the frame.
    /// </summary>
    public static class XRSettings
    {
        private static string pending;
        public static string loadedDeviceName { get; private set; } = string.Empty;
        public static bool enabled { get; set; }

        public static void LoadDeviceByName(string deviceName) => pending = deviceName ?? string.Empty;

        internal static void EndOfFrame()
        {
            if (pending != null) loadedDeviceName = pending;
            pending = null;
        }

        internal static void Reset()
        {
            pending = null;
            loadedDeviceName = string.Empty;
            enabled = false;
        }
    }
}

/// <summary>Stand-in for the headset SDK's gaze pointer: an empty component.</summary>
public class GvrReticlePointer : UnityEngine.MonoBehaviour { }

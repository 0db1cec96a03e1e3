// Stand-in for the Unity engine (UnityEngine): app, cursor, screen, prefs, resources and rendering components.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }
    }

    /// <summary>Kept in the file that PLAYERPREFS_FILE names, so it survives a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> _values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string p && p.Length > 0 ? p : "jejusport.playerprefs";

        static Dictionary<string, string> Values => _values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        internal static void Reload() => _values = null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
    }

    public static class Resources
    {
        /// <summary>A registered prefab (or its component T), or a TextAsset from Resources/ beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
                return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = path };
            }
            var asset = Host.Prefab(path);
            if (asset == null)
                return null;
            return asset as T ?? asset.GetComponent<T>();
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null };

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (mask, i) => mask | 1 << i);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Host.Objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>A plain perspective projection over Screen.width and Screen.height.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = Screen.width / (float)Screen.height;
            var dir = new Vector3((pos.x / Screen.width * 2 - 1) * tan * aspect, (pos.y / Screen.height * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class AudioSource : Behaviour { }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// Parameters and the states that the host declares as controller data: a state is entered while
    /// its condition holds, lasts its length (or, with length 0, while the condition holds) and
    /// calls its behaviours on enter and exit.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly List<State> _states = new List<State>();

        class State
        {
            public string Name;
            public Func<Animator, bool> Condition;
            public float Length, Timer;
            public bool Active;
            public StateMachineBehaviour[] Behaviours;
            public override string ToString() => Active ? Name + " (active)" : Name;
        }

        public static int StringToHash(string name)
        {
            int hash = name.Aggregate(17, (h, ch) => unchecked(h * 31 + ch));
            _names[hash] = name;
            return hash;
        }

        static string NameOf(int id) => _names.TryGetValue(id, out var n) ? n : id.ToString();

        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0;
        public float GetFloat(int id) => GetFloat(NameOf(id));
        public void SetBool(string name, bool value) => _bools[name] = value;
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool GetBool(string name) => _bools.TryGetValue(name, out var v) && v;
        public bool GetBool(int id) => GetBool(NameOf(id));

        public string CurrentState => _states.FirstOrDefault(s => s.Active)?.Name;

        public void AddState(string name, Func<Animator, bool> condition, float length, params StateMachineBehaviour[] behaviours) =>
            _states.Add(new State { Name = name, Condition = condition, Length = length, Behaviours = behaviours });

        void Update()
        {
            foreach (var s in _states)
            {
                if (!s.Active && s.Condition(this))
                {
                    s.Active = true;
                    s.Timer = 0;
                    foreach (var b in s.Behaviours)
                        b.OnStateEnter(this, default, 0);
                }
                else if (s.Active && ((s.Timer += Time.deltaTime) >= s.Length && s.Length > 0 || s.Length <= 0 && !s.Condition(this)))
                {
                    s.Active = false;
                    foreach (var b in s.Behaviours)
                        b.OnStateExit(this, default, 0);
                }
            }
        }
    }
}

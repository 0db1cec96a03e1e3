// Stand-in for the Unity engine (UnityEngine): the player loop, scenes, prefabs and coroutines that
// the engine runs for a game; the start (example/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<SceneData> Scenes = new List<SceneData>();
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static SceneData ActiveScene;
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Action> PendingSceneOps = new List<Action>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> _sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Action<GameObject>> _prefabBuilders = new Dictionary<string, Action<GameObject>>();
        static readonly Dictionary<string, GameObject> _prefabAssets = new Dictionary<string, GameObject>();
        static readonly Dictionary<GameObject, string> _assetNames = new Dictionary<GameObject, string>();
        static readonly List<GameObject> _built = new List<GameObject>();
        static int _buildDepth;
        static bool _buildingAsset;
        static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();

        public static event Action Resetting;
        public static bool QuitRequested { get; internal set; }

        /// <summary>The loaded scenes, then the DontDestroyOnLoad scene.</summary>
        public static Scene[] LoadedScenes => Scenes.Append(DontDestroyScene).Select(s => new Scene(s)).ToArray();

        public static void RegisterScene(string name, Action build) => _sceneBuilders[name] = build;
        public static void RegisterPrefab(string name, Action<GameObject> build) => _prefabBuilders[name] = build;

        public static void AddLayer(int index, string name) => LayerMask.Names[index] = name;

        /// <summary>The prefab asset: built once, never woken, in no scene.</summary>
        public static GameObject Prefab(string name)
        {
            if (_prefabAssets.TryGetValue(name, out var asset))
                return asset;
            if (!_prefabBuilders.TryGetValue(name, out var build))
                return null;
            _buildingAsset = true;
            try
            {
                asset = new GameObject(name);
                build(asset);
            }
            finally
            {
                _buildingAsset = false;
            }
            _assetNames[asset] = name;
            return _prefabAssets[name] = asset;
        }

        public static GameObject InstantiatePrefab(string name, Vector3 position, Quaternion rotation, Action<GameObject> beforeWake = null)
        {
            if (!_prefabBuilders.TryGetValue(name, out var build))
                throw new ArgumentException($"No prefab registered as '{name}'");
            return Build(() =>
            {
                var go = new GameObject(name);
                build(go);
                go.transform.position = position;
                go.transform.rotation = rotation;
                beforeWake?.Invoke(go);
                return go;
            });
        }

        internal static Object Instantiate(Object original)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            var root = go?.transform.root.gameObject;
            // Only objects under a registered prefab asset can be cloned here, and the clone is a
            // fresh object made by the prefab's builder and named after the prefab, while Unity's
            // Instantiate copies any object, scene objects included, with its current values and
            // names it with a (Clone) suffix.
            if (root == null || !_assetNames.TryGetValue(root, out var prefabName))
                throw new NotSupportedException("Only prefab assets can be instantiated here");
            var clone = InstantiatePrefab(prefabName, root.transform.position, root.transform.rotation);
            if (original is GameObject)
                return clone;
            var copy = Follow(clone.transform, PathOf(go.transform)).gameObject;
            return copy.Components[go.Components.IndexOf((Component)original)];
        }

        static List<int> PathOf(Transform t)
        {
            var path = new List<int>();
            for (; t.parent != null; t = t.parent)
                path.Insert(0, t.parent.Children.IndexOf(t));
            return path;
        }

        static Transform Follow(Transform t, List<int> path)
        {
            foreach (var i in path)
                t = t.Children[i];
            return t;
        }

        /// <summary>Objects made inside build wake only when the outermost build is done.</summary>
        internal static T Build<T>(Func<T> build)
        {
            _buildDepth++;
            T result;
            try
            {
                result = build();
            }
            finally
            {
                _buildDepth--;
            }
            if (_buildDepth == 0)
            {
                var built = _built.ToList();
                _built.Clear();
                foreach (var go in built)
                    go.Building = false;
                foreach (var go in built)
                    if (go.transform.parent == null || !built.Contains(go.transform.parent.gameObject))
                        if (go.activeInHierarchy && !go.Destroyed)
                            Activated(go);
            }
            return result;
        }

        internal static void Register(GameObject go)
        {
            if (_buildingAsset)
            {
                go.IsAsset = true;
                return;
            }
            Objects.Add(go);
            go.MoveToScene(ActiveScene);
            if (_buildDepth > 0)
            {
                go.Building = true;
                _built.Add(go);
            }
        }

        internal static void Added(Component c)
        {
            var go = c.gameObject;
            if (!go.IsAsset && !go.Building && go.activeInHierarchy)
                Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.Destroyed)
                return;
            if (!c.Awoken)
            {
                c.Awoken = true;
                Send(c, "Awake");
            }
            if (c.IsEnabled && !c.EnableCalled && c.gameObject.activeInHierarchy && !c.Destroyed)
            {
                c.EnableCalled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Activated(GameObject go)
        {
            if (go.IsAsset || go.Building || !go.activeInHierarchy)
                return;
            foreach (var c in go.Components.ToList())
                Wake(c);
            foreach (var child in go.transform.Children.ToList())
                if (child.gameObject.activeSelf)
                    Activated(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (var c in go.Components.ToList())
            {
                if (c.EnableCalled)
                {
                    c.EnableCalled = false;
                    Send(c, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            foreach (var child in go.transform.Children.ToList())
                if (child.gameObject.activeSelf)
                    Deactivated(child.gameObject);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is object && !obj.Destroyed && !_destroyQueue.Contains(obj))
                _destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.Destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                    Deactivated(go);
                DestroyTree(go);
                go.transform.parent?.Children.Remove(go.transform);
                go.MoveToScene(null);
            }
            else if (obj is Component c)
            {
                if (c.EnableCalled)
                    Send(c, "OnDisable");
                if (c.Awoken)
                    Send(c, "OnDestroy");
                c.Destroyed = true;
                c.gameObject.Components.Remove(c);
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            else
            {
                obj.Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.Children.ToList())
                DestroyTree(child.gameObject);
            foreach (var c in go.Components.ToList())
            {
                if (c.Awoken)
                    Send(c, "OnDestroy");
                c.Destroyed = true;
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            go.Destroyed = true;
            Objects.Remove(go);
        }

        /// <summary>Calls a Unity message by name, as the engine does: private ones in base classes too.</summary>
        internal static object Send(Component c, string message, params object[] args)
        {
            var type = c.GetType();
            var key = (type, message, args.Length);
            if (!_messages.TryGetValue(key, out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                _messages[key] = method;
            }
            if (method == null)
                return null;
            try
            {
                return method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{e.InnerException?.GetType().Name}: {e.InnerException?.Message} ({type.Name}.{message})\n{e.InnerException?.StackTrace}");
                return null;
            }
        }

        // Taken before a pass, so an object switched on during the pass waits for the next frame.
        static List<Component> LiveComponents() =>
            Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).ToList();

        /// <summary>Sends a message to every active and enabled component, as the engine does for OnApplicationFocus.</summary>
        static void Broadcast(string message, params object[] args)
        {
            foreach (var c in LiveComponents())
                if (c.IsEnabled && c.Awoken && !c.Destroyed)
                    Send(c, message, args);
        }

        public static void SetFocus(bool hasFocus) => Broadcast("OnApplicationFocus", hasFocus);

        /// <summary>A pointer click on a UI object: selects it, then raises its click handlers.</summary>
        public static bool Click(GameObject go)
        {
            var selectable = go.GetComponent<UI.Selectable>();
            if (!go.activeInHierarchy || selectable == null || !selectable.enabled || !selectable.interactable)
                return false;
            EventSystem.current?.SetSelectedGameObject(go);
            foreach (var handler in go.GetComponents<IPointerClickHandler>())
                handler.OnPointerClick(new PointerEventData(EventSystem.current));
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines.Where(c => c.Owner == (object)owner))
                co.Done = true;
        }

        static void Step(Coroutine co)
        {
            co.Ready = null;
            co.EndOfFrame = false;
            while (!co.Done)
            {
                var top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError($"{e.GetType().Name}: {e.Message} (coroutine of {co.Owner.GetType().Name})\n{e.StackTrace}");
                    co.Done = true;
                    break;
                }
                if (co.Done)
                    break;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                        co.Done = true;
                    continue;
                }
                int frame = Time.frameCount;
                switch (top.Current)
                {
                    case null:
                        co.Ready = () => Time.frameCount > frame;
                        return;
                    case WaitForSeconds wait:
                        double until = Time.timeAsDouble + wait.Seconds - 1e-6;
                        co.Ready = () => Time.timeAsDouble >= until && Time.frameCount > frame;
                        return;
                    case WaitForEndOfFrame _:
                        co.EndOfFrame = true;
                        return;
                    case AsyncOperation op:
                        if (op.isDone)
                            continue;
                        co.Ready = () => op.isDone;
                        return;
                    case Coroutine other:
                        if (other.Done)
                            continue;
                        co.Ready = () => other.Done;
                        return;
                    case IEnumerator nested:
                        co.Stack.Push(nested);
                        continue;
                    default:
                        co.Ready = () => Time.frameCount > frame;
                        return;
                }
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in Coroutines.ToList())
            {
                if (!co.Done && (co.Owner == null || !co.Owner.gameObject.activeInHierarchy))
                    co.Done = true;
                if (!co.Done && co.EndOfFrame == endOfFrame && (endOfFrame || co.Ready == null || co.Ready()))
                    Step(co);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        // ---- the frame ----
        public static void Frame()
        {
            Time.Advance();
            foreach (var op in PendingSceneOps.ToList())
            {
                PendingSceneOps.Remove(op);
                op();
            }
            foreach (var c in LiveComponents())
                if (c.Awoken && !c.Started && c.IsEnabled && !c.Destroyed && c.gameObject.activeInHierarchy)
                {
                    c.Started = true;
                    if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb)
                        mb.StartCoroutine(routine);
                }
            // Physics is stepped exactly once per frame here, whereas Unity runs physics on a
            // fixed timestep, so one frame can hold zero or several steps.
            Physics.Step();
            foreach (var c in LiveComponents())
                if (c.Started && c.IsEnabled && !c.Destroyed && c.gameObject.activeInHierarchy)
                    Send(c, "Update");
            ResumeCoroutines(false);
            foreach (var c in LiveComponents())
                if (c.Started && c.IsEnabled && !c.Destroyed && c.gameObject.activeInHierarchy)
                    Send(c, "LateUpdate");
            ResumeCoroutines(true);
            // Queued destruction happens here, after the end-of-frame coroutines, so they still
            // see objects destroyed this frame, while Unity destroys them after the update loop
            // and before rendering, ahead of WaitForEndOfFrame.
            foreach (var obj in _destroyQueue.ToList())
                DestroyNow(obj);
            _destroyQueue.Clear();
            Keyboard.current.EndFrame();
            Mouse.current.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * Time.FrameRate));
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        // ---- scenes ----
        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!_sceneBuilders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var scene in Scenes.ToList())
                    UnloadSceneNow(scene);
            var data = new SceneData(name) { Loaded = true };
            Scenes.Add(data);
            var previous = ActiveScene;
            ActiveScene = data;
            Build(() => { build(); return 0; });
            if (mode == LoadSceneMode.Additive && previous != null)
                ActiveScene = previous;
        }

        internal static void UnloadSceneNow(SceneData scene)
        {
            foreach (var root in scene.Roots.ToList())
                DestroyNow(root);
            scene.Loaded = false;
            Scenes.Remove(scene);
            if (ActiveScene == scene)
                ActiveScene = Scenes.FirstOrDefault();
        }

        /// <summary>A clean engine: every object destroyed, time at 0, input released.</summary>
        public static void Reset()
        {
            foreach (var scene in Scenes.ToList())
                UnloadSceneNow(scene);
            foreach (var root in DontDestroyScene.Roots.ToList())
                DestroyNow(root);
            foreach (var go in Objects.ToList())
                DestroyNow(go);
            Objects.Clear();
            Coroutines.Clear();
            PendingSceneOps.Clear();
            _destroyQueue.Clear();
            ActiveScene = null;
            QuitRequested = false;
            Time.Reset();
            Keyboard.current = new Keyboard();
            Mouse.current = new Mouse();
            Cursor.lockState = CursorLockMode.None;
            Physics.Reset();
            PlayerPrefs.Reload();
            Resetting?.Invoke();
        }
    }

    public static class Time
    {
        public const int FrameRate = 60;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Time here comes only from the frame count, so deltaTime is always 1/60 and time grows by
        /// 1/60 per frame whatever real time passes, while Unity measures both from the real clock.
        /// </summary>
        internal static double timeAsDouble => frameCount / (double)FrameRate;
        public static float time => (float)timeAsDouble;
        public static float deltaTime => 1f / FrameRate;
        internal static void Advance() => frameCount++;
        internal static void Reset() => frameCount = 0;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal Func<bool> Ready;
        internal bool EndOfFrame;
        internal bool Done;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

// Stand-in for the Unity player loop: scenes, frames, messages, coroutines, Invoke, Destroy, and the
// command reader (show, click, key, wait, send, quit) that host/ and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        public string name, path;
        public int buildIndex;
        public readonly List<GameObject> roots = new List<GameObject>();
        public bool loaded;
    }

    internal static class Messages
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived method of that name, any access; argCount -1 takes any count up to one.</summary>
        public static MethodInfo Find(Type type, string name, int argCount = 0)
        {
            if (cache.TryGetValue((type, name, argCount), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (argCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == argCount));
                if (found != null) break;
            }
            return cache[(type, name, argCount)] = found;
        }
    }

    public static class Engine
    {
        public static string[] BuildList = new string[0];
        public static int ErrorCount { get; internal set; }
        internal static int frame;
        internal static float time;
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        private static SceneData looseRoots = new SceneData { name = "DontSave" };
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        internal static SceneData ActiveSceneData => scenes.FirstOrDefault(s => s.loaded) ?? looseRoots;

        /// <summary>Forgets every scene and object, for a new run in the same process.</summary>
        public static void Reset()
        {
            foreach (var go in scenes.SelectMany(s => s.roots).ToArray()) MarkDestroyed(go);
            scenes.Clear();
            looseRoots = new SceneData { name = "DontSave" };
            coroutines = new List<Coroutine>();
            invokes.Clear(); destroys.Clear(); pending.Clear();
            frame = 0; time = 0; ErrorCount = 0;
            Input.Clear();
            XR.XRSettings.Reset();
            PlayerPrefs.Reload();
            Prefabs.ClearCache();
            I2.Loc.LocalizationManager.Reset();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
        }

        // ---------- scenes ----------

        internal static SceneData LoadScene(int index, bool additive)
        {
            // Here the old scenes are unloaded and the new one is built, awoken and enabled within
            // this one call, whereas Unity's SceneManager.LoadScene finishes loading only in the
            // next frame.
            if (!additive)
                foreach (var s in scenes.ToArray()) UnloadNow(s);
            string path = Path.Combine(AppContext.BaseDirectory, BuildList[index]);
            var scene = new SceneData { name = Path.GetFileNameWithoutExtension(path), path = path, buildIndex = index, loaded = true };
            scenes.Add(scene);
            var roots = Prefabs.LoadScene(path);
            foreach (var root in roots) AddRoot(root, scene);
            foreach (var root in roots) SetLive(root);
            foreach (var root in roots) RefreshTree(root);
            return scene;
        }

        internal static void SetLive(GameObject go)
        {
            go.live = true;
            foreach (Transform child in go.transform) SetLive(child.gameObject);
        }

        internal static void UnloadNow(SceneData scene)
        {
            foreach (var root in scene.roots.ToArray()) DestroyNow(root);
            scene.loaded = false;
            scenes.Remove(scene);
        }

        internal static AsyncOperation Queue(Action work)
        {
            var op = new AsyncOperation { work = work };
            pending.Add(op);
            return op;
        }

        internal static void Detach(GameObject go)
        {
            var parent = go.transform.parentTransform;
            if (parent != null) parent.children.Remove(go.transform);
            go.sceneData?.roots.Remove(go);
            go.sceneData = null;
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            scene.roots.Add(go);
        }

        /// <summary>Every object of the loaded scenes, in hierarchy order.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var scene in scenes.ToArray())
                foreach (var root in scene.roots.ToArray())
                    foreach (var go in Walk(root))
                        yield return go;
        }

        private static IEnumerable<GameObject> Walk(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform)
                foreach (var g in Walk(child.gameObject))
                    yield return g;
        }

        // ---------- messages ----------

        internal static void Call(object target, MethodInfo method, object[] args = null)
        {
            try
            {
                var result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        internal static void Send(Component c, string message, params object[] args)
        {
            var m = Messages.Find(c.GetType(), message, args.Length);
            if (m != null) Call(c, m, args.Length == 0 ? null : args);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.</summary>
        internal static void Refresh(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            var go = c.gameObject;
            if (!go.live) return;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool shouldBeOn = !b.destroyed && go.activeInHierarchy && b.enabled && b.awoken;
            if (shouldBeOn && !b.on)
            {
                b.on = true;
                Send(b, "OnEnable");
            }
            else if (!shouldBeOn && b.on)
            {
                b.on = false;
                Send(b, "OnDisable");
            }
            if (!go.activeInHierarchy && b is MonoBehaviour mb) StopCoroutines(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform) RefreshTree(child.gameObject);
        }

        // ---------- coroutines, Invoke, Destroy ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner) co.done = true;
        }

        private static void Step(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.waitFrame = frame;
                if (y is WaitForSeconds w) co.waitUntil = time + w.seconds;
                return;
            }
            co.done = true;
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; return false; }
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && frame > co.waitFrame && time >= co.waitUntil - 1e-4f;
                case WaitUntil u: return !endOfFrame && Safe(u.predicate);
                case Coroutine c: return !endOfFrame && c.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && frame > co.waitFrame;
            }
        }

        private static bool Safe(Func<bool> predicate)
        {
            try { return predicate(); }
            catch (Exception e) { LogException(e); return false; }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
                if (Ready(co, endOfFrame)) Step(co);
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay) => invokes.Add((target, method, time + delay));

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!Object.IsNull(obj)) destroys.Add((obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                foreach (var g in Walk(go).ToArray())
                    foreach (var c in g.components.ToArray()) Disable(c);
                Detach(go);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void Disable(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (b.on) { b.on = false; Send(b, "OnDisable"); }
            if (b is MonoBehaviour mb) StopCoroutines(mb);
            if (b.awoken) Send(b, "OnDestroy");
        }

        // ---------- the frame ----------

        private static List<Behaviour> Running() =>
            SceneObjects().SelectMany(g => g.components).OfType<Behaviour>().Where(b => b.on && !b.destroyed).ToList();

        public static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            foreach (var b in Running().Where(b => !b.started))
            {
                if (!b.on) continue;
                b.started = true;
                Send(b, "Start");
            }
            foreach (var b in Running().Where(b => b.started)) if (b.on) Send(b, "Update");
            RunCoroutines(false);
            foreach (var (target, method, due) in invokes.Where(i => i.due <= time + 1e-4f).ToArray())
            {
                invokes.Remove((target, method, due));
                // A method name that no component method matches is skipped silently here, unlike
                // Unity, which logs an error when an Invoke finds no method to call.
                if (!target.destroyed) Send(target, method);
            }
            foreach (var b in Running().Where(b => b.started)) if (b.on) Send(b, "LateUpdate");
            RunCoroutines(true);
            // Every queued operation completes at the end of the frame that follows its queueing,
            // whereas Unity's asynchronous operations such as scene loads may take several frames.
            foreach (var op in pending.ToArray())
            {
                pending.Remove(op);
                op.Complete();
            }
            foreach (var d in destroys.Where(d => d.due <= time + 1e-4f).ToArray())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            Input.NextFrame();
            XR.XRSettings.EndOfFrame();
        }

        // ---------- the command reader ----------

        /// <summary>Loads build scene <paramref name="scene"/>, then runs each line as a command; quit ends.</summary>
        public static void Run(int scene, TextReader input)
        {
            SceneManager.LoadScene(scene);
            string line;
            while ((line = input.ReadLine()) != null)
                if (!Execute(line)) return;
            Execute("quit");
        }

        /// <summary>Runs one command; false after quit.</summary>
        public static bool Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return true;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0])
            {
                case "show":
                    Show();
                    break;
                case "click":
                    Click(arg);
                    Frame();
                    break;
                case "key":
                    Input.Press(arg);
                    Frame();
                    break;
                case "wait":
                    float seconds = float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                    for (int i = 0, n = Mathf.RoundToInt(seconds / Time.deltaTime); i < n; i++) Frame();
                    break;
                case "send":
                    var words = arg.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    var target = Find(words[0]);
                    if (target != null) target.SendMessage(words[1], words.Length > 2 ? ParseArg(words[2]) : null);
                    Frame();
                    break;
                case "quit":
                    // Quitting sends only OnApplicationQuit to MonoBehaviours on active objects
                    // and then stops, whereas Unity goes on to tear down the scene, sending
                    // OnDisable and OnDestroy, which this loop never does on quit.
                    foreach (var b in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray())
                        Send(b, "OnApplicationQuit");
                    return false;
                default:
                    Debug.LogError("unknown command: " + line);
                    break;
            }
            return true;
        }

        private static object ParseArg(string s)
        {
            if (int.TryParse(s, out int i)) return i;
            if (float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f)) return f;
            if (bool.TryParse(s, out bool b)) return b;
            return s;
        }

        private static void Click(string path)
        {
            var go = Find(path);
            var data = new PointerEventData();
            for (; go != null; go = go.transform.parent?.gameObject)
            {
                var handlers = go.components.OfType<IPointerClickHandler>().Where(h => ((Behaviour)h).isActiveAndEnabled).ToArray();
                if (handlers.Length == 0) continue;
                foreach (var h in handlers)
                {
                    try { h.OnPointerClick(data); }
                    catch (Exception e) { LogException(e); }
                }
                return;
            }
        }

        /// <summary>Active objects with their display paths, "name[i]" where same-named active siblings exist.</summary>
        private static IEnumerable<(GameObject go, string[] path)> Paths()
        {
            foreach (var scene in scenes.ToArray())
                foreach (var x in Paths(scene.roots.Where(r => r.activeInHierarchy).ToList(), new string[0]))
                    yield return x;
        }

        private static IEnumerable<(GameObject, string[])> Paths(List<GameObject> siblings, string[] prefix)
        {
            foreach (var go in siblings)
            {
                var same = siblings.Where(s => s.name == go.name).ToList();
                string segment = same.Count > 1 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
                var path = prefix.Append(segment).ToArray();
                yield return (go, path);
                var children = go.transform.children.Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
                foreach (var x in Paths(children, path)) yield return x;
            }
        }

        /// <summary>The first active object whose path ends with PATH ("name" also matches "name[i]").</summary>
        public static GameObject Find(string path)
        {
            var want = path.Split('/');
            foreach (var (go, full) in Paths())
            {
                if (full.Length < want.Length) continue;
                bool match = true;
                for (int i = 0; i < want.Length && match; i++)
                {
                    string have = full[full.Length - want.Length + i];
                    match = have == want[i] || (!want[i].EndsWith("]") && have.StartsWith(want[i] + "[") && have.LastIndexOf('[') == want[i].Length);
                }
                if (match) return go;
            }
            Debug.LogError("no active object matches " + path);
            return null;
        }

        /// <summary>A click target's own "interactable" flag, where it has one.</summary>
        private static bool Interactable(IPointerClickHandler c) =>
            !(c.GetType().GetField("interactable", BindingFlags.Instance | BindingFlags.Public) is FieldInfo f) || (bool)f.GetValue(c);

        private static void Show()
        {
            foreach (var (go, path) in Paths())
            {
                var parts = new List<string>();
                var text = go.components.OfType<UI.Graphic>().FirstOrDefault(g => g.enabled && g.ShownText != null);
                if (text != null) parts.Add("\"" + text.ShownText.Replace("\n", "\\n") + "\"");
                var clickers = go.components.OfType<IPointerClickHandler>().Where(h => ((Behaviour)h).enabled).ToArray();
                if (clickers.Length > 0)
                    parts.Add(clickers.Any(Interactable) ? "[click]" : "[locked]");
                var image = go.components.OfType<UI.Image>().FirstOrDefault(i => i.enabled && i.sprite != null);
                if (image != null) parts.Add("<" + image.sprite.name + ">");
                if (parts.Count == 0) continue;
                var size = ((RectTransform)go.transform).sizeDelta;
                if (size != Vector2.zero) parts.Add(size.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "x" + size.y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
                Console.WriteLine(string.Join("/", path) + " " + string.Join(" ", parts));
            }
        }
    }

}

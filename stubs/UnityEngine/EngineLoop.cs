// Stand-in for Unity's player loop: scenes, frames (input, callbacks, Update, coroutines, tweens, FixedUpdate, destroys), host settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly object gate = new object();
        static List<(Task task, Action onLoop)> pending = new List<(Task, Action)>();
        static List<(int due, Action action)> posted = new List<(int, Action)>();
        static List<Component> built;
        static bool inFrame, quitSent;
        static int? seed;
        internal static bool building;
        internal static double gameTime, realTime;

        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; set; }
        public static Action<string> LogSink = s => Console.Error.WriteLine(s);
        public static string DataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");
        public static bool NetworkOn { get; set; } = true;
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static int? Seed { get { return seed; } set { seed = value; if (value.HasValue) Random.InitState(value.Value); } }
        public static event Action TweenStep;

        public static void Reset()
        {
            foreach (GameObject r in roots.ToArray()) MarkDestroyed(r);
            roots.Clear();
            behaviours.Clear();
            Coroutines.Clear();
            destroyQueue.Clear();
            lock (gate) { pending = new List<(Task, Action)>(); posted = new List<(int, Action)>(); }
            gameTime = realTime = 0;
            FrameCount = 0;
            building = inFrame = quitSent = false;
            Life.noWake = 0;
            QuitRequested = false;
            OpenedUrls.Clear();
            Input.ResetState();
            PlayerPrefs.Forget();
            if (seed.HasValue) Random.InitState(seed.Value);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform c in go.transform.children) MarkDestroyed(c.gameObject);
            foreach (Component c in go.comps) c.destroyed = true;
            go.destroyed = true;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            // Old roots are destroyed and the new scene is built and woken within this call,
            // whereas Unity completes a LoadScene only at the next frame.
            foreach (GameObject r in roots.ToArray()) if (!r.dontDestroy) Life.DestroyObject(r);
            built = new List<Component>();
            building = true;
            try { build(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { building = false; }
            List<Component> list = built;
            built = null;
            foreach (Component c in list) if (!c.destroyed) Cloner.Fill(c);
            foreach (Component c in list) Life.Wake(c);
        }

        internal static void RegisterObject(GameObject go) { roots.Add(go); }
        internal static void UnregisterObject(GameObject go) { roots.Remove(go); }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            Cloner.Fill(c);
            if (building) built.Add(c);
            else Life.Wake(c);
        }

        // The application ends: the active scripts hear OnApplicationQuit, once.
        public static void SendQuit()
        {
            if (quitSent) return;
            quitSent = true;
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runnable(mb)) Life.Call(mb, "OnApplicationQuit");
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
        public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / FrameTime - 1e-4)); }

        public static void RunFrame()
        {
            inFrame = true;
            Input.BeginFrame();
            Callbacks();
            MonoBehaviour[] snap = behaviours.ToArray();
            foreach (MonoBehaviour mb in snap)
                if (Runnable(mb) && !mb.started) { mb.started = true; Life.Call(mb, "Start"); }
            foreach (MonoBehaviour mb in snap)
                if (Runnable(mb) && mb.started) Life.Call(mb, "Update");
            Coroutines.Step();
            try { TweenStep?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
            // FixedUpdate runs exactly once per frame, after Update, coroutines and tweens, while
            // Unity runs it before Update, zero or more times per frame depending on its fixed
            // timestep.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Runnable(mb) && mb.started) Life.Call(mb, "FixedUpdate");
            EndOfFrame();
            behaviours.RemoveAll(b => b.destroyed);
            gameTime += FrameTime;
            // Real time advances by the same fixed step as game time, not by the wall clock that
            // Unity measures, so WaitForSecondsRealtime also counts in whole frames.
            realTime += FrameTime;
            FrameCount++;
            inFrame = false;
        }

        static bool Runnable(MonoBehaviour mb) { return !mb.destroyed && mb.enabledFlag && mb.enableCalled && mb.go.activeInHierarchy; }

        static void Callbacks()
        {
            List<(Task task, Action onLoop)> work;
            List<Action> due = new List<Action>();
            lock (gate)
            {
                work = pending;
                pending = new List<(Task, Action)>();
                foreach (var p in posted) if (p.due <= FrameCount) due.Add(p.action);
                posted.RemoveAll(p => p.due <= FrameCount);
            }
            foreach (var w in work)
            {
                try { w.task.Wait(TimeSpan.FromSeconds(30)); } catch (Exception) { }
                Run(w.onLoop);
            }
            foreach (Action a in due) Run(a);
        }

        static void Run(Action a)
        {
            try { a(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        public static void Post(Action a, int frames = 1)
        {
            lock (gate) posted.Add(((inFrame ? FrameCount : FrameCount - 1) + Math.Max(frames, 1), a));
        }

        public static void AddPending(Task t, Action onLoop)
        {
            lock (gate) pending.Add((t, onLoop));
        }

        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        internal static void DestroyNow(Object o)
        {
            if (o is GameObject go) Life.DestroyObject(go);
            else if (o is Component c) Life.DestroyComponent(c);
            else o.destroyed = true;
        }

        static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!o.destroyed) DestroyNow(o);
            }
        }

        // Live objects of the scene, depth-first over the roots.
        public static IEnumerable<GameObject> AllObjects()
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject g in roots.ToArray()) Walk(g, r);
            return r;
        }
        static void Walk(GameObject g, List<GameObject> into)
        {
            if (g.destroyed) return;
            into.Add(g);
            foreach (Transform c in g.transform.children) Walk(c.gameObject, into);
        }

        // Path of names separated by '/'; Name[k] picks the k-th of equal names among siblings.
        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/');
            List<GameObject> all = (List<GameObject>)AllObjects();
            // The second pass also returns inactive objects, which Unity's GameObject.Find never
            // does; the Name[k] sibling index is not part of Unity's path syntax either.
            foreach (bool wantActive in new[] { true, false })
                foreach (GameObject g in all)
                {
                    if (wantActive && !g.activeInHierarchy) continue;
                    if (!Matches(g, parts[0])) continue;
                    GameObject hit = Descend(g, parts, 1, wantActive);
                    if (hit != null) return hit;
                }
            return null;
        }

        static void Parse(string part, out string name, out int index)
        {
            name = part; index = -1;
            int b = part.LastIndexOf('[');
            if (b > 0 && part.EndsWith("]") && int.TryParse(part.Substring(b + 1, part.Length - b - 2), out int k)) { name = part.Substring(0, b); index = k; }
        }

        static bool Matches(GameObject g, string part)
        {
            Parse(part, out string name, out int index);
            if (g.name != name) return false;
            if (index < 0) return true;
            Transform p = g.transform.parentT;
            List<GameObject> sibs = new List<GameObject>();
            if (p != null) foreach (Transform c in p.children) sibs.Add(c.gameObject);
            else sibs.AddRange(roots);
            return sibs.FindAll(s => s.name == name).IndexOf(g) == index;
        }

        static GameObject Descend(GameObject g, string[] parts, int i, bool wantActive)
        {
            if (i == parts.Length) return g;
            foreach (Transform c in g.transform.children)
            {
                if (wantActive && !c.gameObject.activeInHierarchy) continue;
                if (!Matches(c.gameObject, parts[i])) continue;
                GameObject hit = Descend(c.gameObject, parts, i + 1, wantActive);
                if (hit != null) return hit;
            }
            return null;
        }
    }
}

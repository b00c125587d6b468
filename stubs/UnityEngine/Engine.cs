// Stand-in for the Unity engine: the player loop, coroutines, scenes and the calls a host program makes to drive them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// isDone always gives true in this stub, unlike Unity, where it turns true only once the
    /// operation has finished.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int readyFrame;
        internal bool done;
    }

    /// <summary>The host's side of the engine: scenes, prefabs, the frame loop and the input it feeds.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Component> toStart = new List<Component>();
        static readonly List<GameObject> assets = new List<GameObject>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static bool building;
        static int pendingLoad = -1;
        internal static float fixedTime;
        public static int loadedLevel = -1;
        public static bool quit;
        public static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        internal class Pending { public MonoBehaviour owner; public string method; public float at; }

        /// <summary>Forgets every object, scene and timer: a fresh start of the engine. The old objects are gone, so references scripts kept to them compare equal to null.</summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList()) go.DestroyNow();
            roots.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear(); toStart.Clear(); scenes.Clear();
            pendingLoad = -1; loadedLevel = -1; quit = false; fixedTime = 0; building = false;
            Time.Reset(); Input.Reset(); Physics.gravity = new Vector3(0, -9.81f, 0);
            layers.RemoveRange(6, layers.Count - 6);
        }

        public static void RegisterScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
        public static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : ""; }
        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count) Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings");
            else pendingLoad = index;
        }

        /// <summary>Loads a scene at once: the old scene's objects go (but those kept with DontDestroyOnLoad), the new one is built and woken.</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject go in roots.ToList()) if (!go.keptOnLoad) go.DestroyNow();
            var before = new HashSet<GameObject>(roots);
            loadedLevel = index;
            building = true;
            assets.Clear();
            try { scenes[index].Value(); }
            finally { building = false; }
            var added = roots.Where(r => !before.Contains(r)).ToList();
            foreach (var c in added.Concat(assets).SelectMany(r => r.transform.SelfAndDescendants()).SelectMany(t => t.gameObject.components).ToList())
                Cloner.FillNullLists(c);
            WakeTree(added);
        }

        /// <summary>Takes an object built by the host out of the scene: it becomes a prefab that Instantiate copies.</summary>
        public static GameObject Asset(GameObject go)
        {
            go.transform.parent = null;
            go.isAsset = true;
            roots.Remove(go);
            assets.Add(go);
            return go;
        }

        /// <summary>Every live object of the loaded scenes, roots first, then depth first.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject).Where(g => !g.destroyed);
        }

        internal static void WakeTree(IEnumerable<GameObject> tops)
        {
            foreach (GameObject top in tops.ToList())
                foreach (Transform t in top.transform.SelfAndDescendants())
                    if (t.gameObject.activeInHierarchy) foreach (Component c in t.gameObject.components.ToList()) Wake(c);
        }

        // Awake once, OnEnable each time the script becomes enabled and active, Start queued before its first Update.
        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Messages.Call(c, "Awake"); }
            if (!mb.enabled || c.destroyed) return;
            Messages.Call(c, "OnEnable");
            if (!c.started && !toStart.Contains(c)) toStart.Add(c);
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList())
                .OfType<MonoBehaviour>().Where(b => !b.destroyed && b.enabled && b.started).ToList();
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour b in Running())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Messages.Call(b, message);
        }

        /// <summary>One frame of the player loop; a frame lasts at least its frame time of real time, as on a player's screen.</summary>
        public static void Frame()
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Time.BeginFrame();
            Input.BeginFrame();
            RunStarts();
            while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                CallAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                Resume(Phase.Fixed);
            }
            CallAll("Update");
            foreach (Pending p in invokes.Where(p => p.at <= Time.time + 1e-5f).ToList())
            {
                invokes.Remove(p);
                if (p.owner) Messages.Call(p.owner, p.method);
            }
            Resume(Phase.Update);
            CallAll("LateUpdate");
            Camera.RenderAll();
            GUI.BeginFrame();
            CallAll("OnGUI");
            GUI.EndFrame();
            Resume(Phase.EndOfFrame);
            foreach (Object o in destroyQueue.ToList()) if (o) o.DestroyNow();
            destroyQueue.Clear();
            if (pendingLoad >= 0) { int index = pendingLoad; pendingLoad = -1; LoadScene(index); }
            int rest = (int)(FrameTime * 1000 - clock.ElapsedMilliseconds);
            if (rest > 0) System.Threading.Thread.Sleep(rest);
        }

        static void RunStarts()
        {
            foreach (Component c in toStart.ToList())
            {
                if (c.destroyed || !((Behaviour)c).enabled || !c.gameObject.activeInHierarchy) continue;
                toStart.Remove(c);
                if (c.started) continue;
                c.started = true;
                Messages.Call(c, "Start");
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner) { coroutines.RemoveAll(co => co.owner == (object)owner); }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; coroutines.Remove(co); return; }
            }
            catch (Exception e) { coroutines.Remove(co); Debug.LogException(e); return; }
            object wait = co.routine.Current;
            if (wait is IEnumerator nested) wait = Start(co.owner, nested);
            co.wait = wait;
            co.readyFrame = Time.frameCount + 1;
            if (wait is WaitForSeconds s) co.resumeAt = Time.time + s.seconds;
        }

        enum Phase { Fixed, Update, EndOfFrame }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time + 1e-5f >= co.resumeAt;
                case Coroutine nested: return phase == Phase.Update && nested.done;
                default: return phase == Phase.Update && Time.frameCount >= co.readyFrame;
            }
        }

        static void Resume(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!coroutines.Contains(co)) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Step(co);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        /// <summary>
        /// This stub gives the fixed frame time, unaffected by timeScale, unlike Unity, which gives
        /// the real time the last frame took.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float fixedDeltaTime = 0.02f;
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        internal static bool inFixedStep;
        static float frameDelta;
        internal static void Reset() { time = 0; frameCount = 0; timeScale = 1; frameDelta = 0; }
        /// <summary>
        /// Game time advances by the fixed frame time scaled by timeScale each frame, whatever real
        /// time passed, unlike Unity, which advances it by the measured frame time.
        /// </summary>
        internal static void BeginFrame() { frameCount++; frameDelta = Engine.FrameTime * timeScale; time += frameDelta; }
    }

    public static class Application
    {
        /// <summary>
        /// isPlaying always gives true in this stub, unlike Unity, where it is false in the editor
        /// outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get { return Engine.SceneName(Engine.loadedLevel); } }
        public static int loadedLevel { get { return Engine.loadedLevel; } }
        public static void LoadLevel(int index) { Engine.RequestLoad(index); }
        public static void LoadLevel(string name) { Engine.RequestLoad(Engine.SceneIndex(name)); }
        /// <summary>
        /// The scene is swapped at the end of the current frame, as with LoadLevel, and the
        /// returned operation already reports done, unlike Unity, which loads the scene in the
        /// background over several frames.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
        /// <summary>
        /// This stub only logs the URL, unlike Unity, which opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing in this stub, unlike Unity, where the lines show
        /// in the Scene view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public struct LayerMask
    {
        public int value;
        public static int NameToLayer(string name) { return Engine.layers.IndexOf(name); }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }
}

// Stand-in for Unity's player loop: Awake/OnEnable, Start, Update, coroutines, LateUpdate,
// end-of-frame work, Destroy, scene loading and OnApplicationQuit, on simulated time (1/60 s a
// frame). The host drives it; an exception in a script is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    /// <summary>
    /// isDone starts true here, so a coroutine that yields a new AsyncOperation resumes on the next
    /// frame; in Unity it stays false until the operation has finished.
    /// </summary>
    public class AsyncOperation : YieldInstruction { public bool isDone { get; internal set; } = true; }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
        internal bool Holds(IEnumerator e) => stack.Contains(e);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime is fixed at 1/60 s here, whatever timeScale holds; in Unity it is the measured
        /// length of the last frame, scaled by timeScale.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        /// <summary>
        /// Setting timeScale changes nothing here, because Time.time still gains 1/60 s each frame;
        /// in Unity a timeScale of 0 stops scaled time, and with it WaitForSeconds.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The frame loop. The host builds scenes through it and calls Frame().</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(float due, Action answer)> later = new List<(float, Action)>();
        static bool loading;
        internal static string pendingScene;
        public static bool quitting { get; private set; }

        public static IReadOnlyList<GameObject> Objects => objects;
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        /// <summary>Takes an object out of the scene: it stays as a prefab for Instantiate.</summary>
        public static void MakePrefab(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform) MakePrefab(child.gameObject);
        }

        /// <summary>Forgets every object, coroutine and loaded setting: a fresh start of the game.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); later.Clear();
            pendingScene = null; quitting = false;
            Time.time = 0; Time.frameCount = 0;
            Input.Clear(); Application.Clear(); PlayerPrefs.Reload();
        }

        /// <summary>Loads a scene now: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToList())
                if (!go.transform.root.gameObject.keep) Remove(go);
            SceneManager.active = new Scene(name);
            loading = true;
            try { builders[name](); }
            finally { loading = false; }
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null && go.activeInHierarchy) Awaken(go);
        }

        internal static void Awaken(GameObject go)
        {
            if (loading || go.destroyed) return;
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken) continue;
                    mb.awoken = true;
                    mb.Send("Awake");
                    if (mb.enabled) mb.Send("OnEnable");
                }
                else c.OnCreate();
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Awaken(child.gameObject);
        }

        static IEnumerable<MonoBehaviour> Live() =>
            objects.ToList().Where(go => !go.destroyed && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>().ToList())
                .Where(mb => !mb.destroyed && mb.enabled && mb.awoken).ToList();

        /// <summary>Runs an outside service's answer at the start of the first frame after the delay.</summary>
        internal static void Later(float seconds, Action answer) => later.Add((Time.time + seconds, answer));

        public static void Frame()
        {
            foreach (var item in later.Where(l => l.due <= Time.time).ToList()) { later.Remove(item); item.answer(); }
            // Here each Rigidbody steps once per frame and scripts get no FixedUpdate message.
            // Unity runs physics and FixedUpdate on a fixed timestep, which can happen several
            // times in a frame or not at all.
            foreach (Rigidbody rb in objects.ToList().SelectMany(go => go.GetComponents<Rigidbody>())) rb.Step();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && Alive(mb)) { mb.started = true; mb.Send("Start"); }
            foreach (MonoBehaviour mb in Live()) if (mb.started && Alive(mb)) mb.Send("Update");
            RunCoroutines(false);
            foreach (MonoBehaviour mb in Live()) if (mb.started && Alive(mb)) mb.Send("LateUpdate");
            RunCoroutines(true);
            foreach (Object o in destroyQueue.ToList()) Remove(o);
            destroyQueue.Clear();
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
            Input.EndFrame();
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        static bool Alive(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>OnApplicationQuit on every live script, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            if (quitting) return;
            quitting = true;
            foreach (MonoBehaviour mb in Live()) mb.Send("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static void Remove(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) Remove(child.gameObject);
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (o != null) o.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            try
            {
                while (co.stack.Count > 0)
                {
                    IEnumerator top = co.stack.Peek();
                    if (top.MoveNext())
                    {
                        if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                        co.waitingOn = top.Current;
                        co.yieldFrame = Time.frameCount;
                        if (top.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                        return;
                    }
                    co.stack.Pop();
                }
            }
            catch (Exception e) { Debug.LogException(e); }
            co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                bool ready = co.waitingOn switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => !endOfFrame && Time.time >= co.resumeAt,
                    Coroutine other => !endOfFrame && other.done,
                    AsyncOperation op => !endOfFrame && op.isDone,
                    _ => !endOfFrame
                };
                if (ready && (endOfFrame || Time.frameCount > co.yieldFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static Object Clone(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Value is MonoBehaviour mb)
                    foreach (var f in mb.GetType().GetFields(System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                        if (f.GetValue(mb) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(mb, mapped);
            if (copy.activeInHierarchy) Awaken(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, keep = false };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null) copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.ShallowCopy();
                cc.gameObject = copy;
                if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; }
                if (cc is Renderer r && r.material != null) r.material = new Material(r.material);
                copy.components.Add(cc);
                map[c] = cc;
            }
            if (!source.activeSelf) copy.SetActive(false);
            foreach (Transform child in source.transform) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene("");
        public static Scene GetActiveScene() => active;
        /// <summary>As in Unity, the scene changes at the end of the frame.</summary>
        public static void LoadScene(string name) => PlayerLoop.pendingScene = name;
    }
}

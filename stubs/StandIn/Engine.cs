// Stands in for the Unity player loop: the scene, the frame (Start, Update, coroutines, deferred
// Destroy, scene loads), time, input and the random seed. The host drives it.
//
// Engine API for the host (namespace StandIn, static class Engine)
//   float DeltaTime            game seconds per frame (default 0.02); Time.deltaTime returns it.
//   double Time, int Frame     game time and frame number; each Tick adds DeltaTime / 1 at its start.
//   Seed(int)                  reseeds the one System.Random behind UnityEngine.Random.
//   RegisterScene(name, build) the builder of a scene. On load: every scene root not kept by
//                              DontDestroyOnLoad is destroyed (OnDisable/OnDestroy), ActiveScene is
//                              set, build() runs with the lifecycle suspended (components are not
//                              woken, so the builder can set their fields), then the scene's active
//                              objects wake in creation order (per object: Awake, OnEnable per component).
//   LoadScene(name)            loads a scene at once (the first scene; or any time outside a Tick).
//                              SceneManager.LoadScene only queues; the load happens in the next Flush.
//   string ActiveScene         SceneManager.GetActiveScene().name.
//   Flush()                    end-of-frame work: deferred Destroy calls, then a queued scene load.
//                              Call it after driving the game from outside a Tick (e.g. a click);
//                              every Tick also starts and ends with it.
//   Tick()                     one frame: Flush; Frame++, Time += DeltaTime; keys/mouse pressed since
//                              the last Tick become "down"; OnMouseOver (see MouseOver); Start for
//                              woken behaviours not yet started;
//                              Update for every active+enabled started behaviour; due coroutine steps;
//                              Flush.
//   Run(seconds)               round(seconds / DeltaTime) Ticks.
//   NewAsset(name)             a GameObject outside the scene (a prefab): no lifecycle, not seen by
//                              Find/FindGameObjectsWithTag/Live/ScreenTexts, kept across scene loads.
//                              A GameObject SetParent under it leaves the scene too (parent it first,
//                              then add components, so nothing wakes).
//   Live<T>() / Live(Type)     live scene components of a type (inactive included), creation order.
//   ScreenTexts()              (gameObject name, text) for every enabled TMP_Text / InputField with
//                              non-empty text on an active-in-hierarchy scene object not faded out
//                              (a CanvasGroup at alpha 0 on it or a parent), in the order the UI
//                              draws: roots in creation order, each parent before its children,
//                              children by sibling index.
//   PressKey(KeyCode)          Input.GetKeyDown(key) is true during the next Tick only.
//   PressMouse(int)            Input.GetMouseButtonDown(button) likewise. Input.mousePosition is settable.
//   GameObject MouseOver       the object under the mouse (its collider assumed): while it is active,
//                              each Tick calls OnMouseOver on its enabled behaviours once the input
//                              is read, before Update.
//   bool QuitRequested         set by Application.Quit().
//   SerializedFields(Type)     the fields Unity serializes on a type and its bases (the type's own
//                              first): public or [SerializeField], not readonly or [NonSerialized].
//   Components()               every live component, scene and assets, creation order (the host's
//                              builder wrapper uses it to find what a build made).
//   Reset()                    drops every object at once (assets included, no lifecycle calls), the
//                              scene registry, a pending load, keys, MouseOver, coroutines, time and
//                              QuitRequested.
//   Report(Exception)          prints an exception as Unity's console does: "Type: message" and the
//                              first stack line. Script methods, coroutine steps and UnityEvent.Invoke
//                              listeners that throw are reported this way and the loop goes on.
// Clicking a button: button.onClick.Invoke() (runtime listeners), or call the handler method directly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    public static class Engine
    {
        public static float DeltaTime = 0.02f;
        public static double Time;
        public static int Frame;
        public static bool QuitRequested;
        public static string ActiveScene = "";
        public static GameObject MouseOver;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<UnityEngine.Coroutine> coroutines = new List<UnityEngine.Coroutine>();
        internal static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseDown = new HashSet<int>();
        static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseNext = new HashSet<int>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingLoad;
        static bool suspended;

        public static void Seed(int seed)
        {
            UnityEngine.Random.rng = new System.Random(seed);
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            pendingLoad = name;
            ProcessPendingLoad();
        }

        public static void PressKey(KeyCode key)
        {
            keysNext.Add(key);
        }

        public static void PressMouse(int button)
        {
            mouseNext.Add(button);
        }

        public static GameObject NewAsset(string name)
        {
            return new GameObject(name, true);
        }

        public static List<T> Live<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && c.gameObject.InScene) found.Add(t);
            }
            return found;
        }

        public static List<Component> Live(Type type)
        {
            List<Component> found = new List<Component>();
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && c.gameObject.InScene) found.Add(c);
            }
            return found;
        }

        public static List<(string name, string text)> ScreenTexts()
        {
            List<(string, string)> found = new List<(string, string)>();
            foreach (GameObject g in objects)
            {
                if (g.InScene && g.transform.parent == null) AddTexts(g, found);
            }
            return found;
        }

        // An active object's texts, then its children's by sibling index; a CanvasGroup at alpha 0
        // hides the object and its children.
        static void AddTexts(GameObject g, List<(string, string)> found)
        {
            if (!g.activeSelf) return;
            foreach (Component c in g.components)
            {
                if (c is CanvasGroup group && group.alpha <= 0f) return;
            }
            foreach (Component c in g.components)
            {
                string text = c is TMPro.TMP_Text t && t.enabled ? t.text : c is UnityEngine.UI.InputField f && f.enabled ? f.text : null;
                if (!string.IsNullOrEmpty(text)) found.Add((g.name, text));
            }
            foreach (Transform child in g.transform.children) AddTexts(child.gameObject, found);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < frames; i++) Tick();
        }

        public static void Tick()
        {
            Flush();
            Frame++;
            Time += DeltaTime;
            keysDown.Clear();
            keysDown.UnionWith(keysNext);
            keysNext.Clear();
            mouseDown.Clear();
            mouseDown.UnionWith(mouseNext);
            mouseNext.Clear();
            if (MouseOver != null && MouseOver.activeInHierarchy)
            {
                foreach (Component c in MouseOver.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.onEnabled) Call(mb, "OnMouseOver");
                }
            }

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.onEnabled && !mb.started && !mb.destroyed)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.onEnabled && mb.started && !mb.destroyed) Call(mb, "Update");
            }
            foreach (UnityEngine.Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.lastFrame < Frame && (c.waitFor == null || c.waitFor.done) && Time >= c.until - 1e-6) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            Flush();
            keysDown.Clear();
            mouseDown.Clear();
        }

        public static void Flush()
        {
            while (pendingDestroy.Count > 0)
            {
                UnityEngine.Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (UnityEngine.Object o in batch) DestroyNow(o);
            }
            ProcessPendingLoad();
        }

        static void ProcessPendingLoad()
        {
            if (pendingLoad == null) return;
            string name = pendingLoad;
            pendingLoad = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
            {
                if (g.InScene && g.transform.parent == null && !g.dontDestroy) DestroyNow(g);
            }
            ActiveScene = name;
            suspended = true;
            try
            {
                build();
            }
            finally
            {
                suspended = false;
            }
            foreach (GameObject g in objects.ToArray()) WakeObject(g);
        }

        public static FieldInfo[] SerializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))) fields.Add(f);
                }
            }
            return fields.ToArray();
        }

        public static List<Component> Components()
        {
            return new List<Component>(components);
        }

        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            keysDown.Clear();
            keysNext.Clear();
            mouseDown.Clear();
            mouseNext.Clear();
            scenes.Clear();
            pendingLoad = null;
            suspended = false;
            MouseOver = null;
            Time = 0;
            Frame = 0;
            QuitRequested = false;
            ActiveScene = "";
        }

        public static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            string stack = e.StackTrace;
            if (stack != null) Console.WriteLine(stack.Split('\n')[0].Trim());
        }

        // ---- lifecycle ----

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in components)
            {
                if (c is MonoBehaviour mb) list.Add(mb);
            }
            return list;
        }

        internal static void SetAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (Transform child in go.transform.children) SetAsset(child.gameObject, asset);
        }

        // Brings every behaviour of the tree in line with its active/enabled state.
        internal static void Refresh(GameObject root)
        {
            WakeObject(root);
            if (!root.activeInHierarchy) SleepObject(root);
            foreach (Transform child in root.transform.children.ToArray()) Refresh(child.gameObject);
        }

        static void WakeObject(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb) WakeBehaviour(mb);
            }
        }

        static void SleepObject(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                }
            }
        }

        // Awake once when first active; OnEnable/OnDisable as enabled+active changes.
        internal static void WakeBehaviour(MonoBehaviour mb)
        {
            GameObject g = mb.gameObject;
            if (suspended || mb.destroyed || !g.InScene || !g.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.destroyed || !g.activeInHierarchy) return;
            if (mb.enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static void Call(MonoBehaviour mb, string name)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine) StartCoroutine(mb, routine);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(UnityEngine.Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(UnityEngine.Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = new List<GameObject>();
                Collect(g, tree);
                foreach (GameObject x in tree) SleepObject(x);
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                    }
                }
                Transform parent = g.transform.parent;
                if (parent != null) parent.children.Remove(g.transform);
                g.transform.m_Parent = null;
                foreach (GameObject x in tree)
                {
                    x.destroyed = true;
                    foreach (Component c in x.components) c.destroyed = true;
                }
                objects.RemoveAll(x => x.destroyed);
                components.RemoveAll(c => c.destroyed);
            }
            else if (obj is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    if (mb.onEnabled)
                    {
                        mb.onEnabled = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void Collect(GameObject g, List<GameObject> tree)
        {
            tree.Add(g);
            foreach (Transform child in g.transform.children) Collect(child.gameObject, tree);
        }

        // ---- coroutines ----

        internal static UnityEngine.Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            UnityEngine.Coroutine c = new UnityEngine.Coroutine();
            c.owner = mb;
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        // Runs the coroutine to its next yield: null (next frame), WaitForSeconds (game time),
        // an IEnumerator (run it first, to its end), a Coroutine (wait until it finishes).
        static void Step(UnityEngine.Coroutine c)
        {
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        foreach (UnityEngine.Coroutine waiter in coroutines.ToArray())
                        {
                            if (waiter.waitFor == c && !waiter.done) Step(waiter);
                        }
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.lastFrame = Frame;
                c.until = yielded is WaitForSeconds w ? Time + w.seconds : 0;
                c.waitFor = yielded as UnityEngine.Coroutine;
                return;
            }
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (UnityEngine.Coroutine c in coroutines)
            {
                if (c.owner == (object)mb) c.done = true;
            }
        }
    }
}

// Stand-in for Unity's player loop: the scene's objects, their messages, coroutines, Invoke and destruction.
// The host drives it with Step; scenes are built by the host's builders (see SceneManagement).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly List<GameObject> all = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static int buildDepth;

        // Set by the physics stand-in: the GameObject whose collider is under the mouse, for OnMouseOver.
        public static Func<GameObject> MousePick = Physics.PickUnderMouse;

        // Runs after each frame's LateUpdate; other stand-ins (EventSystem, tweens) hook in here.
        public static event Action AfterLateUpdate;

        public static int FrameCount { get; private set; }

        internal static void Register(GameObject go) => all.Add(go);

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
            => all.ToArray().Where(g => g.InScene && (includeInactive || g.activeInHierarchy));

        public static IEnumerable<GameObject> RootObjects() => AllGameObjects(true).Where(g => g.transform.parent == null);

        internal static int RootIndex(GameObject go) => RootObjects().ToList().IndexOf(go);

        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in AllGameObjects(includeInactive))
            {
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && !mb.destroyed) yield return mb;
            foreach (Transform child in go.transform) foreach (var mb in Behaviours(child.gameObject)) yield return mb;
        }

        private static IEnumerable<MonoBehaviour> SceneBehaviours()
            => AllGameObjects(false).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(m => !m.destroyed);

        // ---- building a scene: Awake and OnEnable wait until the builder has set every field, as Unity's loader does.
        public static void BeginBuild() => buildDepth++;

        public static void EndBuild()
        {
            if (--buildDepth > 0) return;
            foreach (var go in RootObjects().ToArray()) Activate(go);
        }

        private static void Activate(GameObject root)
        {
            foreach (var mb in Behaviours(root).ToArray())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                Wake(mb);
                if (mb.isActiveAndEnabled && !mb.enabledCalled) { mb.enabledCalled = true; SendMessage(mb, "OnEnable"); }
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            SendMessage(mb, "Awake");
        }

        internal static void ComponentAdded(Component c)
        {
            if (buildDepth > 0 || !(c is MonoBehaviour mb) || !c.gameObject.InScene || !c.gameObject.activeInHierarchy) return;
            Wake(mb);
            if (mb.isActiveAndEnabled && !mb.destroyed) { mb.enabledCalled = true; SendMessage(mb, "OnEnable"); }
        }

        internal static HashSet<MonoBehaviour> ActiveBehaviours(GameObject go)
            => new HashSet<MonoBehaviour>(Behaviours(go).Where(m => m.isActiveAndEnabled));

        internal static void ActivationChanged(GameObject go, HashSet<MonoBehaviour> before)
        {
            if (buildDepth > 0 || !go.InScene) return;
            foreach (var mb in Behaviours(go).ToArray())
            {
                if (mb.gameObject.activeInHierarchy) Wake(mb);
                bool now = mb.isActiveAndEnabled;
                if (now && !before.Contains(mb)) { mb.enabledCalled = true; SendMessage(mb, "OnEnable"); }
                else if (!now && before.Contains(mb))
                {
                    mb.enabledCalled = false;
                    SendMessage(mb, "OnDisable");
                    if (!mb.gameObject.activeInHierarchy) StopCoroutines(mb, null);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool before)
        {
            if (buildDepth > 0 || !(b is MonoBehaviour mb) || !b.gameObject.InScene) return;
            bool now = b.isActiveAndEnabled;
            if (now && !before) { Wake(mb); mb.enabledCalled = true; SendMessage(mb, "OnEnable"); }
            else if (!now && before) { mb.enabledCalled = false; SendMessage(mb, "OnDisable"); }
        }

        // ---- messages, found by name on the class and its bases, private ones too.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                // Only methods with no parameters are found, so a message that Unity sends with an
                // argument, such as OnApplicationPause(bool), never matches here.
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methods[(type, name)] = m;
            return m;
        }

        public static bool HasMessage(Object target, string name) => FindMethod(target.GetType(), name) != null;

        public static object SendMessage(Object target, string name)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // ---- the frame
        public static void Step(float deltaTime)
        {
            FrameCount++;
            Time.Advance(deltaTime);
            foreach (var mb in SceneBehaviours().ToArray())
            {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                if (SendMessage(mb, "Start") is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    StartCoroutine(mb, routine);
            }
            // No FixedUpdate is sent and no physics step runs, while Unity calls FixedUpdate on
            // its fixed timestep ahead of Update.
            foreach (var mb in SceneBehaviours().ToArray())
                if (mb.started && mb.isActiveAndEnabled) SendMessage(mb, "Update");
            RunInvokes();
            RunCoroutines();
            foreach (var mb in SceneBehaviours().ToArray())
                if (mb.started && mb.isActiveAndEnabled) SendMessage(mb, "LateUpdate");
            AfterLateUpdate?.Invoke();
            // Only OnMouseOver is sent; Unity also sends OnMouseEnter, OnMouseExit, OnMouseDown
            // and OnMouseUp, which this loop does not send.
            var over = MousePick?.Invoke();
            if (over != null)
                foreach (var mb in over.GetComponents<MonoBehaviour>())
                    if (mb.isActiveAndEnabled) SendMessage(mb, "OnMouseOver");
            // OnGUI runs here only once per key pressed this frame, each time with a KeyDown
            // event; Unity also calls it every frame for Layout and Repaint events, and this loop
            // never does.
            foreach (var e in Input.PressedThisFrame)
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = e };
                foreach (var mb in SceneBehaviours().ToArray())
                    if (mb.isActiveAndEnabled && HasMessage(mb, "OnGUI")) SendMessage(mb, "OnGUI");
            }
            Event.current = new Event { type = EventType.Repaint };
            EndOfFrame();
            Input.EndFrame();
        }

        private static void EndOfFrame()
        {
            foreach (var (obj, at) in destroyQueue.ToArray())
                if (at <= Time.time) { destroyQueue.Remove((obj, at)); if (obj) DestroyNow(obj); }
            SceneManagement.SceneManager.ProcessPending();
        }

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    var behaviours = Behaviours(go).ToArray();
                    foreach (var mb in behaviours)
                        if (mb.isActiveAndEnabled && mb.enabledCalled && go.InScene) { mb.enabledCalled = false; SendMessage(mb, "OnDisable"); }
                    foreach (var mb in behaviours)
                        if (mb.awoken && go.InScene) SendMessage(mb, "OnDestroy");
                    go.transform.parent?.children.Remove(go.transform);
                    MarkDestroyed(go);
                    break;
                // Destroying a Transform here destroys its whole GameObject; Unity refuses to
                // destroy a Transform and logs an error instead.
                case Transform t:
                    DestroyNow(t.gameObject);
                    break;
                case Component c:
                    if (c is MonoBehaviour m && c.gameObject.InScene)
                    {
                        if (m.isActiveAndEnabled && m.enabledCalled) SendMessage(m, "OnDisable");
                        if (m.awoken) SendMessage(m, "OnDestroy");
                        StopCoroutines(m, null);
                        CancelInvoke(m);
                    }
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    SendMessage(obj, "OnDisable");
                    SendMessage(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb); }
            }
            go.destroyed = true;
            all.Remove(go);
        }

        // Destroys every object of the scene but those kept by DontDestroyOnLoad.
        internal static void UnloadScene()
        {
            foreach (var root in RootObjects().ToArray())
                if (!root.persistent && root) DestroyNow(root);
            destroyQueue.RemoveAll(d => !d.obj);
        }

        // Forgets everything: a fresh player, for tests.
        public static void Reset()
        {
            foreach (var go in all.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            all.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear();
            buildDepth = 0;
            FrameCount = 0;
            AfterLateUpdate = null;
            MousePick = Physics.PickUnderMouse;
            Time.Reset();
            Input.Reset();
            Application.ResetQuit();
            SceneManagement.SceneManager.Reset();
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.MoveNext();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.ToArray())
                if (co.owner == owner && (routine == null || co.Root == routine)) co.Stop();
        }

        private static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed) { coroutines.Remove(co); co.done = true; continue; }
                if (co.Ready()) co.MoveNext();
                if (co.done) coroutines.Remove(co);
            }
        }

        // ---- Invoke
        private class InvokeEntry { public MonoBehaviour owner; public string method; public float at; }

        internal static void Invoke(MonoBehaviour owner, string method, float time)
            => invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time });

        internal static void CancelInvoke(MonoBehaviour owner) => invokes.RemoveAll(i => i.owner == owner);

        private static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time) continue;
                invokes.Remove(i);
                if (i.owner) SendMessage(i.owner, i.method);
            }
        }
    }
}

// Stand-in for the game engine's player loop: loads scenes, sends the scripts their messages in the
// engine's order, runs frames, physics steps and coroutines. The start drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;
        internal static bool quit, loading;
        internal static double time, fixedTime;
        private static int frames, steps;
        public static double unscaledTime { get; private set; }
        public static bool quitting => quit;

        // A new start of the program: nothing left of the last one but the saved prefs.
        public static void Boot(string scene)
        {
            foreach (var go in objects) go.destroyed = true;
            objects.Clear();
            routines.Clear();
            Input.Clear();
            PlayerPrefs.Load();
            time = fixedTime = unscaledTime = 0;
            frames = steps = 0;
            quit = false;
            pendingScene = null;
            Time.timeScale = 1;
            Application.targetFrameRate = -1;
            Load(scene);
        }

        /// <summary>
        /// With targetFrameRate left at -1, frames here run at 60 a second. Unity uses the
        /// platform's default rate in that case.
        /// </summary>
        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        public static void Frame()
        {
            // Each frame advances time by exactly 1/FrameRate, such as 1/60 s, however long the
            // frame took. Unity measures the real time between frames.
            var dt = 1.0 / FrameRate;
            frames++;
            unscaledTime += dt;
            time += dt * Time.timeScale;
            RunStarts();
            while (fixedTime + 0.02 <= time + 1e-9)
            {
                fixedTime += 0.02;
                steps++;
                SendAll("FixedUpdate");
                Physics2D.Simulate(0.02f);
                Resume(c => c.wait is WaitForFixedUpdate && c.stamp < steps);
            }
            RunStarts();
            SendAll("Update");
            Resume(c => c.wait == null && c.stamp < frames || c.wait is WaitForSeconds && time >= c.until);
            Input.Clear();
            if (pendingScene == null) return;
            // The new scene starts before the next frame's input, as the engine's loading frame does.
            Load(pendingScene);
            RunStarts();
        }

        private static void Load(string scene)
        {
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.keep) Destroy(go);
            SceneManager.activeScene = scene;
            var first = objects.Count;
            loading = true;
            SceneManager.builders[scene]();
            loading = false;
            var built = objects.GetRange(first, objects.Count - first);
            // Here OnValidate is sent to every script of a loaded scene. Unity sends it only in
            // the editor.
            foreach (var go in built)
                foreach (var m in Scripts(go)) Send(m, "OnValidate");
            foreach (var go in built)
                if (go.transform.parent == null && go.active && !go.destroyed) Activate(go);
        }

        public static List<T> Active<T>()
        {
            var found = new List<T>();
            foreach (var go in objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t && (!(c is Behaviour b) || b.enabled)) found.Add(t);
            return found;
        }

        private static List<MonoBehaviour> Scripts(GameObject go)
        {
            var found = new List<MonoBehaviour>();
            foreach (var c in go.components)
                if (c is MonoBehaviour m) found.Add(m);
            return found;
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            if (loading || go.destroyed || was == go.activeInHierarchy) return;
            if (was) Deactivate(go);
            else Activate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray()) c.OnActivated();
            foreach (var m in Scripts(go))
            {
                if (!m.awoken)
                {
                    m.awoken = true;
                    Send(m, "Awake");
                }
                if (go.destroyed || !go.activeInHierarchy) return;
                if (m.enabled && !m.onEnabled)
                {
                    m.onEnabled = true;
                    Send(m, "OnEnable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.active) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var m in Scripts(go))
            {
                if (m.routines != null)
                    foreach (var c in m.routines) c.done = true;
                m.routines = null;
                if (!m.onEnabled) continue;
                m.onEnabled = false;
                Send(m, "OnDisable");
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.active) Deactivate(child.gameObject);
        }

        internal static void Destroy(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            Forget(go);
            go.transform.parentTransform?.children.Remove(go.transform);
        }

        private static void Forget(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            objects.Remove(go);
            foreach (var child in go.transform.children) Forget(child.gameObject);
        }

        private static void RunStarts()
        {
            foreach (var go in objects.ToArray())
                foreach (var m in Scripts(go))
                    if (m.onEnabled) Start(m);
        }

        // Start comes before a script's first FixedUpdate or Update, also for one enabled mid-frame.
        private static void Start(MonoBehaviour m)
        {
            if (m.started) return;
            m.started = true;
            Send(m, "Start");
        }

        private static void SendAll(string message)
        {
            foreach (var go in objects.ToArray())
                foreach (var m in Scripts(go))
                    if (m.onEnabled && !m.destroyed)
                    {
                        Start(m);
                        if (m.onEnabled) Send(m, message);
                    }
        }

        internal static void Send(GameObject go, string message, object argument)
        {
            foreach (var m in Scripts(go))
                if (m.onEnabled) Send(m, message, argument);
        }

        private static void Send(MonoBehaviour m, string message, params object[] arguments)
        {
            var key = (m.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            try
            {
                method.Invoke(m, method.GetParameters().Length == 0 ? null : arguments);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            (owner.routines ??= new List<Coroutine>()).Add(c);
            routines.Add(c);
            Step(c);
            return c;
        }

        private static void Resume(Predicate<Coroutine> due)
        {
            foreach (var c in routines.ToArray())
                if (!c.done && due(c)) Step(c);
            routines.RemoveAll(c => c.done);
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                c.owner.routines?.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            c.stamp = c.wait is WaitForFixedUpdate ? steps : frames;
            if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
        }

        // Instantiate: copies the hierarchy with its components' fields; references into the copied
        // hierarchy point at the copies.
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(original, null, map);
            copy.transform.localPosition = original.transform.position;
            // The copy is made without running its constructor, so fields marked NonSerialized
            // start as zero or null, and every other field is copied, private ones included. Unity
            // constructs the copy and copies only serialized fields, so there a private field
            // without SerializeField keeps its initial value.
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(pair.Value, Remap(f.GetValue(c), map));
            if (copy.active && !loading) Activate(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType())
            {
                tag = original.tag, layer = original.layer, active = original.active
            };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var c in original.components)
                if (!(c is Transform))
                    map[c] = copy.Attach((Component)RuntimeHelpers.GetUninitializedObject(c.GetType()));
            foreach (var child in original.transform.children) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is Object[] array)
            {
                var copies = (Object[])array.Clone();
                for (var i = 0; i < copies.Length; i++) copies[i] = (Object)Remap(copies[i], map);
                return copies;
            }
            return value;
        }
    }
}

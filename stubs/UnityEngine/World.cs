// Host side of the engine stand-in: the frame loop that plays the engine's part (messages, coroutines,
// Invoke, physics steps, image effects, destroys, scene loads) and the few host-side calls that the
// example and the tests use (the README, "What stubs/ holds"). Not part of the engine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

// The tests look up objects by name through the world's own list.
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int frame;
        internal static double time;
        static double fixedAccum;
        internal static SceneManagement.Scene? pendingScene;

        /// <summary>Exceptions thrown by the scripts' messages, logged as the engine logs them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>The object of the last Button.Select.</summary>
        public static GameObject Selected { get; internal set; }
        /// <summary>True once Application.Quit has been called.</summary>
        public static bool HasQuit { get; internal set; }
        /// <summary>RenderTexture temporaries taken and not released.</summary>
        public static int LiveTemporaries { get; internal set; }

        class Invocation { public MonoBehaviour owner; public string name; public double due; public float rate; }

        // ---- host-side calls ----

        /// <summary>Advances the world one frame of dt unscaled seconds.</summary>
        public static void Step(float dt = 1 / 60f)
        {
            frame++;
            float scaled = dt * Time.timeScale;
            Time.deltaTime = scaled;
            time += scaled;

            foreach (var b in Behaviours())
                if (Live(b) && !b.started) { b.started = true; Call(b, "Start"); }

            fixedAccum += scaled;
            while (fixedAccum >= Time.fixedDeltaTime - 1e-6)
            {
                fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var b in Behaviours()) if (Live(b) && b.started) Call(b, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = scaled;

            foreach (var b in Behaviours()) if (Live(b) && b.started) Call(b, "Update");
            RunInvokes();
            RunCoroutines();
            // Every live script beside an enabled Animator gets OnAnimatorIK once per frame, first
            // without arguments and otherwise with layer 0, whatever the controller's layers;
            // Unity calls OnAnimatorIK(int layerIndex) only for layers with IK Pass enabled, once
            // for each such layer.
            foreach (var a in components.OfType<Animator>().ToList())
                if (!a.destroyed && a.isActiveAndEnabled)
                    foreach (var b in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                        if (Live(b) && !Call(b, "OnAnimatorIK")) Call(b, "OnAnimatorIK", 0);
            foreach (var b in Behaviours()) if (Live(b) && b.started) Call(b, "LateUpdate");
            Render();
            EndOfFrame();
            Input.EndFrame();
        }

        /// <summary>Advances the world by whole frames of dt for the given unscaled seconds.</summary>
        public static void Run(float seconds, float dt = 1 / 60f)
        {
            int n = (int)Math.Round(seconds / dt);
            for (int i = 0; i < n; i++) Step(dt);
        }

        /// <summary>No objects, timeScale 1, time 0, no input held, nothing saved.</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            pendingScene = null;
            SceneManagement.SceneManager.active = new SceneManagement.Scene("Scene0", 0);
            frame = 0; time = 0; fixedAccum = 0;
            Time.timeScale = 1; Time.deltaTime = 0;
            Input.Clear(); Physics.Clear(); PlayerPrefs.DeleteAll(); Screen.Reset();
            Application.isMobilePlatform = false;
            Errors.Clear(); Selected = null; HasQuit = false; LiveTemporaries = 0;
        }

        /// <summary>Holds a button, key or axis (keys by KeyCode name); an axis takes the value.</summary>
        public static void Hold(string name, float value = 1) => Input.values[name] = value;
        public static void Release(string name) => Input.values.Remove(name);
        public static void ReleaseAll() => Input.values.Clear();
        public static void SetTouches(params Touch[] touches) => Input.touchList = touches;
        public static void SetMobile(bool mobile) => Application.isMobilePlatform = mobile;
        public static void SetWheel(WheelCollider wheel, float rpm, bool isGrounded, WheelHit groundHit)
        {
            wheel.rpm = rpm;
            wheel.isGrounded = isGrounded;
            wheel.groundHit = groundHit;
        }

        // ---- the engine's side ----

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();
        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.go.activeInHierarchy;

        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        internal static bool Call(Component target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return false;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendMessage(GameObject g, string name, object value)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (value == null || !Call(b, name, value)) Call(b, name);
        }

        internal static void Added(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour b && b.go.activeInHierarchy) Wake(b, b.enabled);
        }

        static void Wake(MonoBehaviour b, bool enable)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (enable && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void EnabledChanged(MonoBehaviour b, bool enabled)
        {
            if (enabled) Wake(b, true);
            else Call(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (active) Wake(b, b.enabled);
                else if (b.enabled) Call(b, "OnDisable");
            foreach (var child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate) =>
            invokes.Add(new Invocation { owner = owner, name = name, due = time + delay, rate = rate });

        internal static void CancelInvoke(MonoBehaviour owner, string name) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (name == null || i.name == name));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || !i.owner.go.activeInHierarchy || time < i.due - 1e-5) continue;
                if (i.rate > 0) i.due += i.rate; else invokes.Remove(i);
                Call(i.owner, i.name);
            }
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, name = name };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner && (name == null || co.name == name)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!moved) { co.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingOn = cur;
                co.yieldFrame = frame;
                if (cur is WaitForSeconds w) co.resumeAt = time + w.seconds;
                return;
            }
            co.done = true;
        }

        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                // WaitForSeconds, WWW and a yielded Coroutine have their own checks; any other
                // value, null included, resumes on the next frame's pass after Update, whereas
                // Unity resumes a WaitForEndOfFrame at the end of the same frame and a
                // WaitForFixedUpdate after the next physics step.
                bool ready = co.waitingOn switch
                {
                    WaitForSeconds _ => time >= co.resumeAt - 1e-5,
                    WWW w => w.isDone,
                    Coroutine c => c.done,
                    _ => frame > co.yieldFrame,
                };
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>
        /// Only OnRenderImage is played: each camera's effect scripts are chained, each writing the
        /// next one's source and the last writing the camera's target, but nothing is drawn, and a
        /// camera without a target texture gets a new RenderTexture every frame.
        /// </summary>
        static void Render()
        {
            foreach (var cam in components.OfType<Camera>().ToList())
            {
                if (cam.destroyed || !cam.isActiveAndEnabled) continue;
                var effects = cam.gameObject.components.OfType<MonoBehaviour>()
                    .Where(b => Live(b) && FindMethod(b.GetType(), "OnRenderImage", 2) != null).ToList();
                if (effects.Count == 0) continue;
                var target = cam.targetTexture ?? new RenderTexture(Screen.width, Screen.height, 24);
                var src = RenderTexture.GetTemporary(target.width, target.height);
                for (int i = 0; i < effects.Count; i++)
                {
                    var dst = i == effects.Count - 1 ? target : RenderTexture.GetTemporary(target.width, target.height);
                    Call(effects[i], "OnRenderImage", src, dst);
                    RenderTexture.ReleaseTemporary(src);
                    src = dst;
                }
            }
        }

        /// <summary>
        /// Removal waits for EndOfFrame, after Render, where Unity carries out a Destroy after the
        /// current Update loop and before rendering.
        /// </summary>
        internal static void Destroy(Object obj, float delay)
        {
            if (!(obj is null)) pendingDestroy.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        static void EndOfFrame()
        {
            foreach (var p in pendingDestroy.ToList())
                if (time >= p.Value - 1e-5) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
            if (pendingScene is SceneManagement.Scene s)
            {
                foreach (var g in objects.ToList()) DestroyNow(g);
                coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
                SceneManagement.SceneManager.active = s;
                pendingScene = null;
            }
        }

        /// <summary>
        /// Objects are removed without OnDisable or OnDestroy, which Unity sends to each script it
        /// destroys.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj is GameObject g)
            {
                g.transform.parent?.children.Remove(g.transform);
                foreach (var t in g.transform.SelfAndDescendants().ToList())
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                    foreach (var c in t.gameObject.components) { c.destroyed = true; components.Remove(c); }
                }
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
        }

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var srcGo = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(srcGo, null, map);
            clone.name = srcGo.name + "(Clone)";
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            // References to objects inside the copied tree point at their copies, as in the engine.
            foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out var copy)) f.SetValue(c, copy);
            foreach (var t in clone.transform.SelfAndDescendants().ToList())
                foreach (var c in t.gameObject.components.Skip(1).ToList()) Added(c);
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            g.activeSelfField = src.activeSelfField;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyLocal(src.transform, parent);
            foreach (var comp in src.components.Skip(1))
            {
                // Afterwards Clone redirects only fields that hold an Object directly, so
                // references kept in arrays or lists still point into the original tree, where
                // Unity's Instantiate redirects those too.
                var c = (Component)comp.ShallowCopy();
                c.gameObject = g;
                if (c is MonoBehaviour b) { b.awoken = false; b.started = false; }
                g.components.Add(c);
                map[comp] = c;
            }
            foreach (var child in src.transform.children.ToList()) CloneTree(child.gameObject, g.transform, map);
            return g;
        }
    }
}

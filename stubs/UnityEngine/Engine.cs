// Stand-in for the Unity player loop. The host (example/, tests/) registers scene builders, runs frames,
// feeds input and reads the screen; the game's callbacks are found by name, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public static List<GameObject> objects = new List<GameObject>();
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene = string.Empty;
        internal static List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(float time, Action act)> timers = new List<(float, Action)>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static int building;
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Clears the whole world and the engine's static state (tests run one after another).</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            timers.Clear();
            nextFrame.Clear();
            activeScene = string.Empty;
            Time.time = Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Input.Reset();
            Debug.errors.Clear();
            Debug.logs.Clear();
            Networking.NetworkServer.Reset();
            Physics.Reset();
        }

        /// <summary>Advances one frame of 1/60 s in Unity's order.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime = Time.time;
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            var later = nextFrame.ToList();
            nextFrame.Clear();
            foreach (var act in later) Run(act);
            Input.BeginFrame();
            // Only Update and LateUpdate run each frame in this stub; FixedUpdate is never called,
            // unlike Unity, which calls it on a fixed timestep, so code in FixedUpdate does not
            // run here.
            foreach (var name in new[] { "Update", "LateUpdate" })
                foreach (var b in Behaviours())
                    if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, name);
            // OnGUI runs once for each queued input event, and not at all in a frame that has
            // none, unlike Unity, which also calls it for layout and repaint events every frame.
            foreach (var e in Input.events.ToList())
            {
                Event.current = e;
                foreach (var b in Behaviours())
                    if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "OnGUI");
            }
            Input.events.Clear();
            foreach (var co in coroutines.ToList())
            {
                // A coroutine stops here only when its owner is destroyed, so one whose GameObject
                // is deactivated keeps running, whereas Unity stops a GameObject's coroutines when
                // it becomes inactive.
                if (!co.owner) coroutines.Remove(co);
                else if (co.lastFrame < Time.frameCount && Ready(co.routine.Current) && !Step(co)) coroutines.Remove(co);
            }
            foreach (var timer in timers.Where(t => t.time <= Time.time).ToList())
            {
                timers.Remove(timer);
                Run(timer.act);
            }
            Networking.NetworkServer.Tick();
            Physics.UpdateTriggers();
            foreach (var item in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(item);
                DestroyNow(item.obj);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 60f); i > 0; i--) Frame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>
        /// Any yielded value other than WWW or WaitForSeconds, including a nested coroutine or
        /// IEnumerator, resumes on the next frame here, unlike Unity, which waits for a yielded
        /// coroutine to finish.
        /// </summary>
        static bool Ready(object current)
        {
            if (current is WWW www) return www.isDone;
            if (current is WaitForSeconds wait) return Time.time >= wait.until;
            return true;
        }

        internal static bool Step(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            try { return co.routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); return false; }
        }

        internal static void Run(Action act)
        {
            try { act(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        /// <summary>Calls a method by name through the class hierarchy, private ones included; false when there is none.</summary>
        internal static bool Call(Component c, string name, params object[] args)
        {
            var key = (c.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return false;
            try { m.Invoke(c, args); }
            catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); }
            return true;
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Call(b, "OnEnable");
        }

        /// <summary>Runs Awake/OnEnable/OnDisable where activeInHierarchy changed under go.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (building > 0) return;
            bool now = go.activeInHierarchy;
            if (now != go.wasActive)
            {
                go.wasActive = now;
                foreach (var b in go.components.OfType<Behaviour>().ToList())
                {
                    if (now) Wake(b);
                    else if (b.awoken && b.enabled) Call(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform) RefreshActive(child.gameObject);
        }

        /// <summary>Builds objects whole before any of them wakes, as a scene or prefab loads.</summary>
        public static void Build(Action builder)
        {
            int first = objects.Count;
            building++;
            try { builder(); }
            finally { building--; }
            if (building > 0) return;
            var made = objects.Skip(first).ToList();
            foreach (var go in made) go.wasActive = false;
            foreach (var go in made.Where(g => g.transform.parent == null || !made.Contains(g.transform.parent.gameObject)))
                RefreshActive(go);
        }

        /// <summary>
        /// The old scene is destroyed and the new one is built and woken within this call, unlike
        /// Unity's SceneManager.LoadScene, which completes the load on the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
            activeScene = name;
            Build(scenes[name]);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (!objects.Remove(go)) return;
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                // As in Unity, the object's components are all still there during each one's OnDestroy.
                foreach (var c in go.components.ToList()) DestroyComponent(c, go.wasActive);
                foreach (var c in go.components) c.destroyed = true;
                go.transform._parent?.children.Remove(go.transform);
                go.destroyed = true;
            }
            else if (obj is Component c && !c.destroyed)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else if (obj != null) obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
        }

        internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            building++;
            try
            {
                clone = CloneTree(source, map);
                foreach (var c in map.Values.OfType<Component>().ToList()) Remap(c, map);
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform._parent = parent;
                    parent.children.Add(clone.transform);
                }
                else
                {
                    clone.transform.localPosition = source.transform.position;
                    clone.transform.localRotation = source.transform.rotation;
                }
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { building--; }
            RefreshActive(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = (GameObject)source.CloneRaw();
            go.keep = go.wasActive = false;
            go.components = new List<Component>();
            objects.Add(go);
            map[source] = go;
            foreach (var c in source.components)
            {
                var copy = (Component)c.CloneRaw();
                copy.gameObject = go;
                if (copy is Behaviour b) b.awoken = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[source.transform];
            go.transform._parent = null;
            go.transform.children = new List<Transform>();
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Points every reference inside the clone at its clone; lists, arrays and UI events are copied.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (var t = c.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(c, RemapValue(f.GetValue(c), map));
        }

        static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(RemapValue(item, map));
                return copy;
            }
            if (value is Events.UnityEventBase e) return e.CloneWith(d => d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), RemapTarget(d.Target, map), d.Method));
            return value;
        }

        /// <summary>A listener's target, or a copy of its closure with the captured objects remapped (Unity's serialized arguments).</summary>
        static object RemapTarget(object target, Dictionary<Object, Object> map)
        {
            if (target is Object o) return RemapValue(o, map);
            if (!target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) return target;
            var fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (!fields.Any(f => f.GetValue(target) is Object captured && map.ContainsKey(captured))) return target;
            var copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
            foreach (var f in fields) if (f.GetValue(copy) is Object captured) f.SetValue(copy, RemapValue(captured, map));
            return copy;
        }

        // ---- what the host (the player stand-in) does ----

        /// <summary>Active objects by name or by the end of their path ("Card/Play"); "Play#2" is the second of them.</summary>
        static IEnumerable<GameObject> Active(string name)
        {
            string[] parts = name.Split('#');
            var found = objects.Where(g => g.activeInHierarchy && (g.name == parts[0] || PathOf(g).EndsWith("/" + parts[0]))).ToList();
            return parts.Length > 1 ? found.Skip(int.Parse(parts[1]) - 1).Take(1) : found;
        }

        static string PathOf(GameObject go)
        {
            return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>Clicks the active Button of that name, or flips its Toggle; false when there is none.</summary>
        public static bool Click(string name)
        {
            foreach (var go in Active(name))
            {
                var button = go.GetComponent<Button>();
                if (button != null && button.enabled && button.interactable)
                {
                    Run(button.onClick.Invoke);
                    return true;
                }
                var toggle = go.GetComponent<Toggle>();
                // A Toggle is flipped even when it is disabled or not interactable, unlike Unity's
                // Toggle, which ignores clicks in that state; a Button in that state is skipped
                // above.
                if (toggle != null)
                {
                    Run(() => toggle.isOn = !toggle.isOn);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Sets a Slider's value, a Toggle (on/off) or an InputField's text.</summary>
        public static bool Set(string name, string value)
        {
            foreach (var go in Active(name))
            {
                var slider = go.GetComponent<Slider>();
                var toggle = go.GetComponent<Toggle>();
                var field = go.GetComponent<InputField>();
                if (slider == null && toggle == null && field == null) continue;
                Run(() =>
                {
                    if (slider != null) slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    if (toggle != null) toggle.isOn = value == "on" || value == "true";
                    if (field != null) field.text = value;
                });
                return true;
            }
            return false;
        }

        /// <summary>What the screen shows: texts, buttons, fields, sliders, toggles and the camera.</summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (var root in objects.Where(g => g.transform.parent == null).ToList()) Describe(root, root.name, sb);
            var cam = Object.FindObjectsOfType<Camera>().LastOrDefault(c => c.enabled);
            if (cam != null)
            {
                Vector3 e = cam.transform.eulerAngles;
                sb.AppendLine("Camera: " + cam.transform.position + " yaw " + e.y.ToString("F1") + " pitch " + (e.x > 180f ? e.x - 360f : e.x).ToString("F1"));
            }
            return sb.ToString();
        }

        static void Describe(GameObject go, string path, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components)
            {
                if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text)) sb.AppendLine(path + ": " + t.text.Replace("\n", " | "));
                if (c is Button b) sb.AppendLine("[" + go.name + "]" + (b.interactable ? "" : " (disabled)") + (go.GetComponent<Image>() is Image i && i.color.r < 0.5f ? " (greyed)" : ""));
                if (c is InputField f) sb.AppendLine(path + " <" + f.text + ">");
                if (c is Slider s) sb.AppendLine(path + " = " + s.value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                if (c is Toggle tg) sb.AppendLine(path + " = " + (tg.isOn ? "on" : "off"));
            }
            foreach (Transform child in go.transform) Describe(child.gameObject, path + "/" + child.name, sb);
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is a fixed, writable 1/60 s and unscaledTime simply follows time, unlike
        /// Unity, where deltaTime is measured each frame, is read-only and is scaled by timeScale.
        /// </summary>
        public static float time, unscaledTime, deltaTime = 1f / 60f;
        public static int frameCount;
    }

    public class WaitForSeconds
    {
        internal float until;
        /// <summary>
        /// The deadline is fixed when the object is created, so yielding the same instance a second
        /// time resumes at once, unlike Unity, which times a reused WaitForSeconds from each yield.
        /// </summary>
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
    }
}

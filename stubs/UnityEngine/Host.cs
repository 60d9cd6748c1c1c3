// Stand-in for the Unity engine (not rebuilt here): its player loop. Host holds the scene, sends
// the scripts their messages, runs 60 frames a second (Start, Update, tweens, answers that come a
// frame later, triggers) and takes the input that a player would give. The example and the tests
// drive the game through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static bool loaded;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly List<(int frame, Action action)> later = new List<(int, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Every line the stand-ins wrote, so a test can read what they were asked.</summary>
        public static readonly List<string> said = new List<string>();
        /// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does Host.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        public static void Say(string line)
        {
            said.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Empties the scene and every stand-in's state but PlayerPrefs, as a new launch.</summary>
        public static void NewScene()
        {
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            touching.Clear();
            later.Clear();
            said.Clear();
            errors.Clear();
            loaded = false;
            Time.frameCount = 0;
            Input.Touch(false, false, 0);
            Input.EndFrame();
            DG.Tweening.DOTween.Clear();
            Heyzap.HeyzapAds.Reset();
            KetchappPromo.showing = false;
            Social.Active = null;
        }

        /// <summary>Makes a built object a prefab: an asset outside the scene, which gets no messages
        /// until a copy of it is instantiated.</summary>
        public static void Prefab(GameObject go)
        {
            go.inScene = false;
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb) behaviours.Remove(mb);
                if (c is Collider col) colliders.Remove(col);
            }
            foreach (Transform child in go.transform) Prefab(child.gameObject);
        }

        /// <summary>Ends the scene's loading: Awake and OnEnable reach the active objects, in the
        /// order they were created.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb) Activate(mb);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            MonoBehaviour[] scripts = behaviours.ToArray();
            foreach (MonoBehaviour mb in scripts)
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (MonoBehaviour mb in scripts)
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            DG.Tweening.DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
            var due = later.Where(l => l.frame <= Time.frameCount).ToList();
            later.RemoveAll(l => l.frame <= Time.frameCount);
            foreach (var l in due) Guard(l.action);
            Triggers();
            Input.EndFrame();
        }

        /// <summary>Runs an answer on the next frame, as a service does after its call returned.</summary>
        internal static void Later(Action action) => later.Add((Time.frameCount + 1, action));

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                errors.Add(e);
                Console.Error.WriteLine("error: " + e);
            }
        }

        /// <summary>The components of type T on active scene objects, in the order they were made.</summary>
        public static IEnumerable<T> Active<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static GameObject Find(string name) =>
            objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy) ?? objects.FirstOrDefault(o => o.name == name);

        /// <summary>Pointer down, up and click on the active button of that name, as a tap does;
        /// false when no such button is active and interactable.</summary>
        public static bool Click(string name)
        {
            Selectable button = objects.Where(o => o.name == name && o.activeInHierarchy)
                .Select(o => o.GetComponent<Selectable>()).FirstOrDefault(s => s != null && s.enabled);
            if (button == null || !button.interactable) return false;
            PointerEventData data = new PointerEventData();
            Guard(() => button.OnPointerDown(data));
            Guard(() => button.OnPointerUp(data));
            if (button is Button b) Guard(() => b.OnPointerClick(data));
            return true;
        }

        /// <summary>A touch at x, a fraction of the screen's width, seen by the next frame.</summary>
        public static void Press(float x) => Input.Touch(true, true, x);
        public static void Move(float x) => Input.Touch(Input.GetMouseButton(0), false, x);
        public static void Release() => Input.Touch(false, true, Input.mousePosition.x / Screen.width);

        internal static void ChangeActivity(GameObject go, Action change)
        {
            bool before = go.activeInHierarchy;
            change();
            if (loaded && go.inScene && before != go.activeInHierarchy) Dispatch(go, !before);
        }

        static void Dispatch(GameObject go, bool on)
        {
            if (!go.self) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    if (on) Activate(mb);
                    else if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                }
            foreach (Transform child in go.transform) Dispatch(child.gameObject, on);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.isActiveAndEnabled) Send(mb, "OnEnable");
        }

        static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            Type type = mb.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[(type, message)] = method;
            }
            if (method != null) Guard(() =>
            {
                try { method.Invoke(mb, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            });
        }

        /// <summary>Instantiate: the object and its children with copies of their components, whose
        /// serialized fields (public or [SerializeField]) are copied, and point into the copy where
        /// they pointed into the original.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            var made = new List<GameObject>();
            GameObject copy = CloneTree(original, null, map, pairs, made);
            foreach (var (from, to) in pairs)
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                            f.SetValue(to, Map(f.GetValue(from), map));
            copy.name = original.name + "(Clone)";
            foreach (GameObject go in made) go.inScene = true;
            if (loaded && copy.activeInHierarchy) Dispatch(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs, List<GameObject> made)
        {
            GameObject copy = original.transform is RectTransform ? new GameObject(original.name, typeof(RectTransform)) : new GameObject(original.name);
            copy.inScene = false;
            made.Add(copy);
            copy.tag = original.tag;
            copy.self = original.self;
            copy.transform.parent = parent;
            map[original] = copy;
            foreach (Component c in original.components)
            {
                Component k = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (k != copy.transform) copy.Attach(k);
                map[c] = k;
                pairs.Add((c, k));
            }
            foreach (Transform child in original.transform) CloneTree(child.gameObject, copy.transform, map, pairs, made);
            return copy;
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                return copy;
            }
            if (value is System.Collections.IList list && value.GetType().IsGenericType)
            {
                var copy = (System.Collections.IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list) copy.Add(Map(e, map));
                return copy;
            }
            return value;
        }

        /// <summary>OnTriggerEnter to the scripts of both objects when two colliders, one of them a
        /// trigger, start to overlap.</summary>
        static void Triggers()
        {
            Collider[] live = colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Collider.Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (var (self, other) in new[] { (a, b), (b, a) })
                        foreach (Component c in self.gameObject.components.ToArray())
                            if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Send(mb, "OnTriggerEnter", other);
                }
            touching = now;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime => timeScale / 60f;
        public static float unscaledDeltaTime => 1 / 60f;
        public static int frameCount { get; internal set; }
        public static float time => frameCount / 60f;
    }

    public static class Input
    {
        public static bool multiTouchEnabled = true;
        static bool held, down, up;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButtonDown(int button) => down;
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonUp(int button) => up;

        internal static void Touch(bool hold, bool edge, float x)
        {
            if (edge && hold) down = true;
            if (edge && !hold && held) up = true;
            held = hold;
            mousePosition = new Vector3(x * Screen.width, Screen.height / 2f, 0);
        }

        internal static void EndFrame() { down = up = false; }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }
}

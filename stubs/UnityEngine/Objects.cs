// Stand-in for the Unity engine (not rebuilt here): objects, components, scripts and transforms.
// Active state, parenting and Instantiate behave as in Unity; the messages they cause (Awake,
// OnEnable, OnDisable) are sent by Host, which plays the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only a GameObject can be cloned here, and any other T fails the cast. Unity's
        /// Instantiate also takes a component, copies its object and returns the copy's component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Host.Clone((GameObject)(Object)original);

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null);
        /// <summary>
        /// This is reference equality only, unlike Unity, where == and the bool conversion also
        /// report a destroyed object as null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !ReferenceEquals(a, b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true;
        /// <summary>False for a prefab: an asset outside the scene, which gets no messages.</summary>
        internal bool inScene = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        /// <summary>As in Unity, listing typeof(RectTransform) gives the object a RectTransform.</summary>
        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Host.objects.Add(this);
            foreach (Type type in components)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Host.behaviours.Add(mb);
            if (c is Collider col) Host.colliders.Add(col);
        }

        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (self == value) return;
            Host.ChangeActivity(this, () => self = value);
        }

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
                if (c is T t) found.Add(t);
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && inScene && Host.loaded && activeInHierarchy) Host.Activate(mb);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// enabled property on a MonoBehaviour.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>A script. Host finds its Awake, OnEnable, Start, Update, OnDisable and
    /// OnTriggerEnter, public or not, and calls them as Unity does.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? q : parentTransform.TransformPoint(q);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotation) * (q - localPosition), localScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>Keeps the world position, rotation and scale, as Unity's default does.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            Host.ChangeActivity(gameObject, () =>
            {
                parentTransform?.children.Remove(this);
                parentTransform = newParent;
                newParent?.children.Add(this);
            });
            position = p;
            rotation = r;
            localScale = newParent == null ? s : Divide(s, newParent.lossyScale);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    /// <summary>anchoredPosition stands for the local position, as with centred anchors.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax;
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }
}

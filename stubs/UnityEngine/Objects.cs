/*
 * Stand-in for the Unity engine: objects, game objects, components and transforms, with Unity's
 * rules for destroyed objects (they compare equal to null) and deferred Destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;
        public virtual string name { get => objectName; set => objectName = value; }
        internal virtual bool Alive => !destroyed;

        static bool IsNull(Object o) => o is null || !o.Alive;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is not null) EngineLoop.pendingDestroys.Add(obj);
        }

        /// <summary>Copies the object's whole hierarchy to the scene root; meshes are shared.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            // The copy takes the source's local position, rotation and scale at the scene root, so
            // a source with a parent may land elsewhere; Unity's Instantiate keeps the original's
            // world position and rotation.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject copy = GameObject.Copy(source, null);
            copy.name = source.name + "(Clone)";
            if (original is GameObject) return copy as T;
            return copy.GetComponent(original.GetType()) as T;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        /// <summary>
        /// Any string is accepted here, while Unity reports an error when a tag not defined in the
        /// project is set.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            EngineLoop.objects.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// Only the flag changes here; Unity also sends Awake and OnEnable, or OnDisable, to the
        /// object's scripts when activation changes.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            // Only Awake is called here, while Unity calls OnEnable right after Awake for an
            // enabled script on an active object.
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Invoke(mb, "Awake");
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            c.OnAttach();
        }

        internal Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
        public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;

        /// <summary>This object and all its descendants, depth first; those not active in the
        /// hierarchy only when includeInactive is set.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> found, bool includeInactive) where T : class
        {
            foreach (Component c in g.components)
                if (c is T t) found.Add(t);
            foreach (Transform child in g.transform.children)
                if (includeInactive || child.gameObject.activeSelf) Collect(child.gameObject, found, includeInactive);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            transform.parent?.children.Remove(transform);
            DestroyTree();
        }

        void DestroyTree()
        {
            destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            foreach (Transform child in transform.children) child.gameObject.DestroyTree();
        }

        internal static GameObject Copy(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            Transform t = copy.transform;
            t.parentTransform = parent;
            parent?.children.Add(t);
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(clone);
                for (Type type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(clone, f.GetValue(c));
                if (clone is MonoBehaviour mb) mb.started = false;
            }
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, t);
            if (copy.activeInHierarchy)
                foreach (Component c in copy.components)
                    if (c is MonoBehaviour mb) EngineLoop.Invoke(mb, "Awake");
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal override bool Alive => !destroyed && !gameObject.destroyed;
        internal virtual void OnAttach() { }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        /// <summary>Keeps the world position, rotation and scale.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }

        Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        /// <summary>Walks the children by index, so a loop that moves them away does not throw.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal override void OnAttach() { EngineLoop.behaviours.Add(this); }

        /// <summary>Runs the iterator at once up to its first yield.</summary>
        public void StartCoroutine(IEnumerator routine) { EngineLoop.Step(this, routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>A perspective camera: 60 degrees vertical, a screen of 1180 by 840 pixels.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed values here, while in Unity the field of view and the pixel size are properties of
        /// each camera that may differ or change.
        /// </summary>
        public const float fieldOfView = 60, pixelWidth = 1180, pixelHeight = 840;

        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineLoop.cameras)
                    if (c && c.tag == "MainCamera") return c;
                return null;
            }
        }

        internal override void OnAttach() { EngineLoop.cameras.Add(this); }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (point - transform.position);
            float half = (float)Math.Tan(fieldOfView * Math.PI / 360) * p.z;
            float x = p.x / (half * pixelWidth / pixelHeight), y = p.y / half;
            return new Vector3((x + 1) / 2 * pixelWidth, (y + 1) / 2 * pixelHeight, p.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

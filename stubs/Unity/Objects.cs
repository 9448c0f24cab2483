// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, ScriptableObject, TextAsset, Resources): plain C# written from the calls that
// the project's scripts make. One scene, kept in memory; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.name : objectName;
            set
            {
                if (this is Component c)
                    c.gameObject.name = value;
                else
                    objectName = value;
            }
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in Unity.
        /// </summary>
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>
        /// As in Unity, the object goes at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj) => Host.DestroyLater(obj);

        /// <summary>
        /// No other scene is ever loaded, so every object already lives until the program ends.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static GameObject Instantiate(GameObject original) => Cloner.Clone(original);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, unlike Unity, which returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public string tag = "Untagged";

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every new object gets a RectTransform here, unlike Unity, where a GameObject made
            // with new gets a plain Transform, so GetComponent<RectTransform>() finds one on any
            // object here where Unity would give null.
            var rect = new RectTransform();
            rect.gameObject = this;
            components.Add(rect);
            transform = rect;
            Host.Scene.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;

        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            activeSelfValue = value;
            Lifecycle.Refresh(this);
        }

        public static GameObject Find(string name) => Host.Scene.FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Serializer.FillDefaults(component);
            if (activeInHierarchy)
                Lifecycle.Refresh(component);
            return component;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.children.ToList())
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T component = t.gameObject.GetComponent<T>();
                if (component != null)
                    return component;
            }
            return default;
        }

        /// <summary>
        /// This object and every object below it, parents first.
        /// </summary>
        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var go in child.gameObject.SelfAndDescendants())
                    yield return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (gameObject.activeInHierarchy)
                    Lifecycle.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.done = true;
        }

        public void Invoke(string methodName, float time) => Host.Invoke(this, methodName, time);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.FillDefaults(instance);
            return instance;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// Only components on objects in the scene are returned, so a ScriptableObject or GameObject
    /// type gives an empty array, unlike Unity, which also returns loaded assets, ScriptableObjects
    /// and GameObjects themselves.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Inactive objects are found too.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Host.Scene.SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    /// <summary>
    /// Positions are kept as translations only: a parent's rotation and scale do not move its
    /// children.
    /// </summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>
        /// Local position, rotation and scale are kept as they are, so the world position moves
        /// with the new parent, unlike Unity's SetParent(parent), which keeps the world position
        /// and changes the local one instead.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            Lifecycle.Refresh(gameObject);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count)
                throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 position
        {
            get => parentTransform == null ? m_LocalPosition : parentTransform.position + m_LocalPosition;
            set => m_LocalPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            // A set stores the value as the local rotation even under a parent, unlike Unity,
            // which sets the world rotation and derives the local one, so get and set agree only
            // on a root object here.
            set => m_LocalRotation = value;
        }

        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
    }

    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        /// <summary>
        /// The size is the size delta plus the share of the parent's size that the anchors span.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 span = m_AnchorMax - m_AnchorMin;
                var size = new Vector2(m_SizeDelta.x + span.x * parentSize.x, m_SizeDelta.y + span.y * parentSize.y);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - new Vector2(m_SizeDelta.x * m_Pivot.x, m_SizeDelta.y * m_Pivot.y);
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += new Vector2(offset.x * (1 - m_Pivot.x), offset.y * (1 - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + new Vector2(m_SizeDelta.x * (1 - m_Pivot.x), m_SizeDelta.y * (1 - m_Pivot.y));
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += new Vector2(offset.x * m_Pivot.x, offset.y * m_Pivot.y);
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// For an overlay canvas (no camera): the screen point less the rect's position.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    public class Camera : Behaviour { }
}

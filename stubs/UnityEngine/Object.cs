// Stand-in for the Unity 4 engine's object model (Object, Component, Behaviour, MonoBehaviour,
// GameObject, Transform): plain, but real enough that the game's scripts run as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine holds. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        private string m_name = string.Empty;
        [NonSerialized] internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_destroyed;
            bool bNull = (object)b == null || b.m_destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object exists)
        {
            return exists != null;
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// The delay is ignored in this stub, so the object is queued exactly as by the
        /// one-argument Destroy, unlike Unity, which destroys it only after t seconds.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.QueueDestroy(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Engine.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.m_dontDestroy = true;
            }
        }

        /// <summary>
        /// Active scene objects (or their components) of the type, as an array of that type.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.ActiveObjects())
            {
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(result);
            return result;
        }

        public static Object[] FindSceneObjectsOfType(Type type)
        {
            return FindObjectsOfType(type);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_owner;
        [NonSerialized] internal GameObject m_gameObject;

        public Component()
        {
            m_gameObject = s_owner;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public Rigidbody rigidbody
        {
            get { return m_gameObject.rigidbody; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public Camera camera
        {
            get { return m_gameObject.camera; }
        }

        public Collider collider
        {
            get { return m_gameObject.collider; }
        }

        public GUITexture guiTexture
        {
            get { return m_gameObject.guiTexture; }
        }

        public T GetComponent<T>() where T : Component
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return m_gameObject.GetComponents<T>();
        }

        public void SendMessage(string methodName, object value = null)
        {
            m_gameObject.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            // This stub only stores the flag, unlike Unity, which also calls OnEnable or OnDisable
            // on scripts when enabled changes.
            set { m_enabled = value; }
        }
    }

    /// <summary>
    /// What StartCoroutine hands back; yielding it waits until that coroutine ends.
    /// </summary>
    public sealed class Coroutine
    {
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal int m_yieldFrame;
        internal bool m_done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken;
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.m_stack.Push(routine);
            m_coroutines.Add(c);
            Engine.StepCoroutine(this, c);
            return c;
        }

    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_isAsset;
        [NonSerialized] internal bool m_dontDestroy;
        private bool m_active = true;
        private int m_layer;
        private bool m_isStatic;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = (Transform)Attach(typeof(Transform));
            Engine.Register(this);
        }

        /// <summary>
        /// The object's own flag (Unity 3 style): it takes part in frames, Find and physics while set.
        /// </summary>
        public bool active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        public int layer
        {
            get { return m_layer; }
            // Any int is stored here, unlike Unity, which accepts only layers 0 to 31 and logs an
            // error for any other value.
            set { m_layer = value; }
        }

        public bool isStatic
        {
            get { return m_isStatic; }
            set { m_isStatic = value; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted in this stub, unlike Unity, which throws when the tag is not
            // defined in the project's tag list.
            set { m_tag = value; }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public GUITexture guiTexture
        {
            get { return GetComponent<GUITexture>(); }
        }

        internal Component Attach(Type type)
        {
            GameObject before = Component.s_owner;
            Component.s_owner = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.m_gameObject = this;
                m_components.Add(c);
                return c;
            }
            finally
            {
                Component.s_owner = before;
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Attach(type);
            Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    found.Add((T)c);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Depth first through this object and its children, active objects only.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            CollectInChildren(this, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> found) where T : Component
        {
            if (!go.m_active || go.m_destroyed)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.m_transform.m_children)
            {
                CollectInChildren(child.gameObject, found);
            }
        }

        /// <summary>
        /// Calls the named method on every script of this object that has it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed && Engine.Message((MonoBehaviour)c, methodName, value))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.ActiveObjects())
            {
                // This stub only matches the exact name, unlike Unity, which also reads a name
                // containing '/' as a path through the hierarchy.
                if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

    }

    public sealed class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                m_parent = value;
                if (value != null)
                {
                    value.m_children.Add(this);
                }
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        /// <summary>
        /// Turns by angle degrees about axis, in local space.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>
        /// The old two-argument form: turns about the world axis through the object's own position.
        /// As in the engine it was taken from, this form's angle is in radians.
        /// </summary>
        public void RotateAround(Vector3 axis, float angle)
        {
            rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        /// <summary>
        /// Enumerates a copy of the children, so the loop may move or remove them.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Unity's own Transform enumerator reads the live child list by index, so moving or
            // removing children during the loop there can skip some; this stub's copy does not.
            return m_children.ToArray().GetEnumerator();
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}

// Stand-in for the Unity 4 engine: the host face (not a Unity type) and the frame loop that the
// engine runs: messages by name, Awake/Start, coroutines, destruction, scene loading, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host program does in place of the engine's player: builds scenes, registers assets,
    /// queues input and runs frames.
    /// </summary>
    public static class Engine
    {
        /// <summary>Called with a scene's name to build its objects.</summary>
        public static Action<string> SceneBuilder;

        private static string s_dataPath = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_pendingAwake = new List<Component>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly SortedDictionary<string, Object> s_assets = new SortedDictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private static List<string> s_screen = new List<string>();
        private static bool s_inFrame;
        private static readonly object s_nextFrame = new object();
        internal static string s_pendingLevel;

        /// <summary>The folder of Application.persistentDataPath (PlayerPrefs and the game's files).</summary>
        public static string DataPath
        {
            get { return s_dataPath; }
            set
            {
                s_dataPath = value;
                PlayerPrefs.s_loadedFrom = null;
            }
        }

        /// <summary>The lines the last GUI pass drew, then the enabled GUIText and GUITexture objects.</summary>
        public static IList<string> Screen
        {
            get { return s_screen; }
        }

        /// <summary>Empties the scene now and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            Load(name);
        }

        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        public static void KeyDown(KeyCode key)
        {
            Input.Queue(key, true, false);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Queue(key, false, false);
        }

        /// <summary>Pressed in the next frame and let go after it.</summary>
        public static void Tap(KeyCode key)
        {
            Input.Queue(key, true, true);
        }

        public static void MouseDown(int button, Vector3 position)
        {
            Input.QueueMouse(button, position);
        }

        /// <summary>The next GUI pass answers the button, toggle, toolbar or grid item of this text clicked.</summary>
        public static void Click(string text)
        {
            GUI.QueueClick(text);
        }

        /// <summary>The next GUI pass gives this text to the first field drawn after a label of that text.</summary>
        public static void Type(string label, string text)
        {
            GUI.QueueType(label, text);
        }

        public static void Slide(string label, float value)
        {
            GUI.QueueSlide(label, value);
        }

        /// <summary>Registers an asset that Resources.Load finds under path. A GameObject becomes a prefab.</summary>
        public static void AddAsset(string path, Object asset)
        {
            if (asset.name.Length == 0)
            {
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            }
            GameObject go = asset as GameObject;
            if (go != null)
            {
                MakeAsset(go);
            }
            s_assets[path.Trim('/')] = asset;
        }

        /// <summary>Empties scene, assets, input, time and GUI state (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_pendingAwake.Clear();
            s_pendingDestroy.Clear();
            s_assets.Clear();
            s_screen = new List<string>();
            s_pendingLevel = null;
            s_inFrame = false;
            Application.s_loadedLevelName = string.Empty;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Random.Reset();
            UnityEngine.Screen.Reset();
            RenderTexture.active = null;
            RenderSettings.ambientLight = Color.black;
            PlayerPrefs.s_loadedFrom = null;
        }

        // ---- scene registry -------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<KeyValuePair<string, Object>> Assets()
        {
            return s_assets;
        }

        /// <summary>Scene objects whose own active flag is set, in the order they were made.</summary>
        internal static List<GameObject> ActiveObjects()
        {
            List<GameObject> active = new List<GameObject>();
            foreach (GameObject go in s_objects)
            {
                // Only the object's own flag counts, so a child whose parent is inactive still has
                // its scripts run here; in Unity 4, deactivating a parent deactivates its whole
                // hierarchy.
                if (go.active && !go.m_destroyed)
                {
                    active.Add(go);
                }
            }
            return active;
        }

        private static void MakeAsset(GameObject go)
        {
            go.m_isAsset = true;
            s_objects.Remove(go);
            foreach (Transform child in go.transform.m_children)
            {
                MakeAsset(child.gameObject);
            }
        }

        // ---- messages ---------------------------------------------------------------------------

        private static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            if (!s_methods.TryGetValue(key, out found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_methods[key] = found;
            }
            return found;
        }

        internal static bool HasMessage(MonoBehaviour target, string name)
        {
            return Method(target.GetType(), name) != null;
        }

        /// <summary>
        /// Calls the named method if the script has it; an exception is logged and the frame goes on.
        /// </summary>
        internal static bool Message(MonoBehaviour target, string name, object argument = null)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { argument } : null);
                // Any message whose method returns an IEnumerator is started as a coroutine, Awake
                // and Update included; Unity does so only for Start and event messages such as
                // collisions, and logs an error for an Update written as a coroutine.
                IEnumerator routine = result as IEnumerator;
                if (routine != null)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            return true;
        }

        internal static void LogException(Exception e)
        {
            string[] stack = (e.StackTrace ?? string.Empty).Split('\n');
            Debug.LogError(e.GetType().Name + ": " + e.Message + (stack.Length > 0 ? "\n" + stack[0].Trim() : string.Empty));
        }

        private static List<MonoBehaviour> Scripts(bool onlyEnabled)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject go in ActiveObjects())
            {
                foreach (Component c in go.m_components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_destroyed && mb.m_awoken && (mb.enabled || !onlyEnabled))
                    {
                        scripts.Add(mb);
                    }
                }
            }
            return scripts;
        }

        private static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in Scripts(true))
            {
                if (!mb.m_destroyed && mb.m_started && mb.gameObject.active && mb.enabled)
                {
                    Message(mb, name);
                }
            }
        }

        /// <summary>
        /// Awake now when a script is added at run time to an active object; while a scene is
        /// being built (or the object is inactive) it waits.
        /// </summary>
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (s_inFrame && mb.gameObject.active && !mb.gameObject.m_isAsset)
            {
                // Only Awake is sent, here and in FlushAwakes; no OnEnable follows, whereas Unity
                // sends OnEnable to an enabled script right after its Awake.
                mb.m_awoken = true;
                Message(mb, "Awake");
            }
            else
            {
                s_pendingAwake.Add(mb);
            }
        }

        private static void FlushAwakes()
        {
            foreach (MonoBehaviour mb in s_pendingAwake.ToArray())
            {
                GameObject go = mb.gameObject;
                if (mb.m_destroyed || go.m_isAsset)
                {
                    s_pendingAwake.Remove(mb);
                }
                else if (go.active && !mb.m_awoken)
                {
                    s_pendingAwake.Remove(mb);
                    mb.m_awoken = true;
                    Message(mb, "Awake");
                }
            }
        }

        // ---- coroutines -------------------------------------------------------------------------

        /// <summary>
        /// Runs a coroutine until it yields something to wait on. A WWW is waited for here, so the
        /// answer is there the frame after the request, and runs repeat exactly.
        /// </summary>
        internal static void StepCoroutine(MonoBehaviour owner, Coroutine c)
        {
            while (c.m_stack.Count > 0)
            {
                if (c.m_waitingOn != null)
                {
                    if (Time.frameCount <= c.m_yieldFrame || !Ready(c.m_waitingOn))
                    {
                        return;
                    }
                    c.m_waitingOn = null;
                }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    c.m_stack.Clear();
                    break;
                }
                if (!more)
                {
                    c.m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    c.m_stack.Push(nested);
                    continue;
                }
                c.m_waitingOn = current ?? s_nextFrame;
                c.m_yieldFrame = Time.frameCount;
                return;
            }
            c.m_done = true;
            owner.m_coroutines.Remove(c);
        }

        private static bool Ready(object waitingOn)
        {
            WWW www = waitingOn as WWW;
            if (www != null)
            {
                www.Wait();
                return true;
            }
            Coroutine other = waitingOn as Coroutine;
            if (other != null)
            {
                return other.m_done;
            }
            // Only a WWW or a Coroutine is looked into; any other yielded value resumes on the
            // next frame, so a WaitForSeconds would end after one frame here, while Unity waits
            // out its time.
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (MonoBehaviour mb in Scripts(false))
            {
                foreach (Coroutine c in mb.m_coroutines.ToArray())
                {
                    if (!mb.m_destroyed && mb.gameObject.active)
                    {
                        StepCoroutine(mb, c);
                    }
                }
            }
        }

        // ---- destruction ------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj != null && !s_pendingDestroy.Contains(obj))
            {
                s_pendingDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                if (go.transform.m_parent != null)
                {
                    go.transform.m_parent.m_children.Remove(go.transform);
                    go.transform.m_parent = null;
                }
                DestroyHierarchy(go);
            }
            else if (component != null && !(component is Transform))
            {
                // Here and in DestroyHierarchy only OnDestroy is sent; Unity first sends OnDisable
                // to a script that is enabled on an active object.
                if (component is MonoBehaviour && ((MonoBehaviour)component).m_awoken)
                {
                    Message((MonoBehaviour)component, "OnDestroy");
                }
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
            }
            else if (component == null)
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_awoken)
                {
                    Message(mb, "OnDestroy");
                }
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        private static void ProcessDestroys()
        {
            while (s_pendingDestroy.Count > 0)
            {
                Object[] batch = s_pendingDestroy.ToArray();
                s_pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        // ---- scenes -------------------------------------------------------------------------------

        private static void Load(string name)
        {
            bool wasInFrame = s_inFrame;
            s_inFrame = false;
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_dontDestroy)
                {
                    DestroyHierarchy(go);
                }
            }
            s_pendingAwake.RemoveAll(c => c.m_destroyed);
            Application.s_loadedLevelName = name;
            if (SceneBuilder != null)
            {
                SceneBuilder(name);
            }
            // The new scene's Awakes run before the load returns, but no OnLevelWasLoaded message
            // follows, unlike Unity 4, which sends it to the scripts once the level is in.
            FlushAwakes();
            s_inFrame = wasInFrame;
        }

        private static void RunFrame()
        {
            s_inFrame = true;
            Time.Advance();
            Input.BeginFrame();
            FlushAwakes();
            foreach (MonoBehaviour mb in Scripts(true))
            {
                if (!mb.m_started && !mb.m_destroyed)
                {
                    mb.m_started = true;
                    Message(mb, "Start");
                }
            }
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.time + 0.0001f)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.s_inFixedStep = false;
            }
            Broadcast("Update");
            StepCoroutines();
            Broadcast("LateUpdate");
            // OnGUI runs once per frame here, against one input state; Unity calls it at least
            // twice per frame, for layout and repaint, and again for each input event.
            GUI.BeginPass(Input.FirstKeyDown());
            foreach (MonoBehaviour mb in Scripts(true))
            {
                if (!mb.m_destroyed && mb.gameObject.active && mb.enabled && HasMessage(mb, "OnGUI"))
                {
                    Message(mb, "OnGUI");
                }
            }
            List<string> lines = GUI.EndPass();
            foreach (GameObject go in ActiveObjects())
            {
                GUIText text = go.GetComponent<GUIText>();
                if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    lines.Add("text: " + text.text.Replace("\n", " / "));
                }
                GUITexture texture = go.GetComponent<GUITexture>();
                if (texture != null && texture.enabled && texture.texture != null)
                {
                    lines.Add("texture: " + texture.texture.name);
                }
            }
            s_screen = lines;
            ProcessDestroys();
            if (s_pendingLevel != null)
            {
                string level = s_pendingLevel;
                s_pendingLevel = null;
                Load(level);
            }
            Input.EndFrame();
            s_inFrame = false;
        }

        // ---- cloning ------------------------------------------------------------------------------

        /// <summary>
        /// Copies an object; a GameObject with its whole hierarchy and its components' fields, with
        /// references that lead inside the original hierarchy pointed at their copies.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component asComponent = original as Component;
            GameObject source = asComponent != null ? asComponent.gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.m_localPosition = position.Value;
                clone.transform.m_localRotation = rotation;
            }
            else
            {
                clone.transform.m_localPosition = source.transform.position;
                clone.transform.m_localRotation = source.transform.rotation;
            }
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component)
                {
                    Awaken((Component)pair.Value);
                }
            }
            return asComponent != null ? map[asComponent] : clone;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = source.active;
            copy.layer = source.layer;
            copy.isStatic = source.isStatic;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.m_localPosition = source.transform.m_localPosition;
            copy.transform.m_localRotation = source.transform.m_localRotation;
            copy.transform.m_localScale = source.transform.m_localScale;
            if (parent != null)
            {
                copy.transform.m_parent = parent;
                parent.m_children.Add(copy.transform);
            }
            foreach (Component c in source.m_components)
            {
                if (!(c is Transform) && !c.m_destroyed)
                {
                    map[c] = copy.Attach(c.GetType());
                }
            }
            foreach (Transform child in source.transform.m_children)
            {
                CloneHierarchy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Copies what the engine would serialize: public fields of scripts and the engine's own
        /// state, not fields marked NonSerialized.
        /// </summary>
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private script fields marked SerializeField are skipped here, though Unity
                    // copies them on Instantiate; public fields of types Unity does not serialize,
                    // such as a Dictionary, are copied here but are not carried over in Unity.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || engineType))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other value, including an instance of a plain serializable class, is shared by
            // reference between original and clone; Unity gives the clone its own copy of such an
            // object.
            return value;
        }
    }

}

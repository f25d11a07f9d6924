// Stand-in for the Unity engine's object model and player loop: objects, components, transforms,
// Awake/Start/Update/FixedUpdate/OnDestroy messages, coroutines, Instantiate, Destroy and scene
// loads. EngineHost is the host's side (the part the Unity player does): it registers the build
// list, runs frames and sends pause messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string objectName = string.Empty;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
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

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                EngineHost.destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns when it is given a
            // child; this stub walks up and marks the child's root as persistent instead.
            while (go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
            }
            go.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    T found = go.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original is Component ? (original as Component).gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (Object clone in map.Values)
            {
                if (clone is Component)
                {
                    RepointFields(clone, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                EngineHost.Awaken(copy);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, whereas Unity names the root copy after the
            // original with "(Clone)" appended.
            GameObject copy = new GameObject(source.name);
            copy.activeSelfField = source.activeSelf;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                // MemberwiseClone copies every field, private and non-serialized ones too, and
                // plain reference fields stay shared with the original; Unity's Instantiate copies
                // only serialized fields, and other fields take their initial values.
                Component cc = (Component)c.MemberwiseClone();
                cc.gameObject = copy;
                cc.awoken = false;
                cc.started = false;
                cc.destroyed = false;
                if (cc is Transform)
                {
                    Transform t = (Transform)cc;
                    t.parentField = null;
                    t.children = new List<Transform>();
                    copy.components[0] = t;
                    copy.transform = t;
                }
                else
                {
                    copy.components.Add(cc);
                }
                map[c] = cc;
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (Transform child in source.transform.children.ToArray())
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        // Fields that point inside the copied hierarchy are pointed at the copies, and events
        // and other per-object state are copied, as the engine's serialization does.
        private static void RepointFields(Object clone, Dictionary<Object, Object> map)
        {
            for (Type t = clone.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(clone);
                    Object target;
                    if (value is Object && map.TryGetValue((Object)value, out target) && f.Name != "<gameObject>k__BackingField")
                    {
                        f.SetValue(clone, target);
                    }
                    else if (value is Object[])
                    {
                        // Only arrays are remapped: a List of objects stays shared with the
                        // original and keeps pointing at the original's members, unlike Unity,
                        // which remaps serialized lists too.
                        Array items = (Array)((Array)value).Clone();
                        for (int i = 0; i < items.Length; i++)
                        {
                            Object item = (Object)items.GetValue(i);
                            if (!ReferenceEquals(item, null) && map.TryGetValue(item, out target))
                            {
                                items.SetValue(target, i);
                            }
                        }
                        f.SetValue(clone, items);
                    }
                    else if (value is UnityEventBase)
                    {
                        f.SetValue(clone, ((UnityEventBase)value).Copy());
                    }
                }
            }
            clone.Cloned();
        }

        internal virtual void Cloned()
        {
        }

        public override bool Equals(object other)
        {
            // Unlike ==, this compares references only, so a destroyed object does not equal null
            // here; Unity's Equals treats a destroyed object as null, as its == does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool persistent;
        internal bool live = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get { return live && !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            activeSelfField = value;
            if (value && activeInHierarchy && !EngineHost.composing)
            {
                EngineHost.Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            if (c is Transform)
            {
                // A RectTransform takes the place of the plain Transform.
                Transform t = c as Transform;
                t.parentField = transform.parentField;
                t.children = transform.children;
                foreach (Transform child in t.children)
                {
                    child.parentField = t;
                }
                if (t.parentField != null)
                {
                    t.parentField.children[t.parentField.children.IndexOf(transform)] = t;
                }
                components[0] = t;
                transform = t;
                return c;
            }
            components.Add(c);
            if (activeInHierarchy && !EngineHost.composing)
            {
                EngineHost.AwakeComponent(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeSelf)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }
    }

    public class Component : Object
    {
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unity refuses to start a coroutine on an inactive object and logs an error; this stub
        /// starts it and runs it to its first yield, and only drops it the next time coroutines are
        /// stepped.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartRoutine(this, routine);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitFor;
        internal float resumeAt;
        internal int startFrame;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value, true); }
        }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
        }

        public Vector3 position
        {
            // World position and lossyScale ignore every localRotation, so a rotated parent places
            // its children as if it were unrotated; Unity's transforms apply parent rotations too.
            get { return parentField == null ? localPosition : parentField.position + Vector3.Scale(parentField.lossyScale, localPosition); }
            set { localPosition = parentField == null ? value : Divide(value - parentField.position, parentField.lossyScale); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPos = position;
            Vector3 worldScale = lossyScale;
            if (parentField != null)
            {
                parentField.children.Remove(this);
            }
            parentField = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                localScale = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }
        }

        // No rotation is used, so a translation in self space moves the world position as given.
        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    /// <summary>
    /// The host's side of the engine: the build list, the frame loop and the messages the player
    /// sends (pause, quit).
    /// </summary>
    public static class EngineHost
    {
        public static float FrameTime = 0.02f;
        public static bool QuitRequested;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool composing;
        private static List<Coroutine> routines = new List<Coroutine>();
        private static List<KeyValuePair<string, Action>> buildList = new List<KeyValuePair<string, Action>>();
        private static int pendingScene = -1;
        private static int frame;
        private static Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        internal static int activeScene = -1;

        /// <summary>Adds a scene to the build list; compose creates its objects.</summary>
        public static void AddScene(string path, Action compose)
        {
            buildList.Add(new KeyValuePair<string, Action>(path, compose));
        }

        /// <summary>A scene load is pending or a coroutine waits for a web request.</summary>
        public static bool Busy
        {
            get { return pendingScene >= 0 || routines.Exists(r => r.waitFor is WWW); }
        }

        public static IList<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        /// <summary>Takes an object (a prefab asset) out of the scene: it is never woken or updated.</summary>
        public static void MakePrefab(GameObject go)
        {
            go.live = false;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        /// <summary>The player's start: loads build index 0.</summary>
        public static void Start()
        {
            LoadNow(0);
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime)
            {
                Frame();
            }
        }

        /// <summary>
        /// FixedUpdate is sent exactly once a frame, whereas Unity runs it zero or more times to
        /// keep a fixed rate; LateUpdate, OnEnable and OnDisable are never sent in this stub.
        /// </summary>
        public static void Frame()
        {
            frame++;
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadNow(index);
            }
            Time.time += FrameTime;
            Time.unscaledDeltaTime = FrameTime;
            bool more = true;
            while (more)
            {
                more = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (!b.started)
                    {
                        b.started = true;
                        more = true;
                        Send(b, "Start");
                    }
                }
            }
            Time.deltaTime = Time.fixedDeltaTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                Send(b, "FixedUpdate");
            }
            Time.deltaTime = FrameTime;
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started)
                {
                    Send(b, "Update");
                }
            }
            StepRoutines();
            foreach (Object o in destroyQueue.ToArray())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>OnApplicationPause, as the player sends when the app goes to or leaves the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                Send(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>Ends the run as the player does on quit: every object is destroyed and the
        /// engine is left empty, as a new process would find it.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            destroyQueue.Clear();
            routines.Clear();
            buildList.Clear();
            pendingScene = -1;
            activeScene = -1;
            QuitRequested = false;
            Time.time = 0;
            PlayerPrefs.Reload();
            Input.EndFrame();
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        MonoBehaviour b = c as MonoBehaviour;
                        if (b != null && b.enabled && b.awoken)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        internal static void Awaken(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    AwakeComponent(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        internal static void AwakeComponent(Component c)
        {
            if (!c.awoken && !c.destroyed)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
        }

        private static void Send(Component c, string message, params object[] args)
        {
            string key = c.GetType().FullName + "." + message;
            MethodInfo m;
            if (!messages.TryGetValue(key, out m))
            {
                m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[key] = m;
            }
            if (m == null || c.destroyed)
            {
                return;
            }
            try
            {
                m.Invoke(c, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        private static void LogException(Exception e)
        {
            string where = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                go.destroyed = true;
                objects.Remove(go);
                if (go.transform.parentField != null)
                {
                    go.transform.parentField.children.Remove(go.transform);
                }
                return;
            }
            Component comp = (Component)o;
            if (comp.awoken)
            {
                Send(comp, "OnDestroy");
            }
            comp.destroyed = true;
            if (!(comp is Transform))
            {
                comp.gameObject.components.Remove(comp);
            }
        }

        internal static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = index;
        }

        /// <summary>The build index of the scene with this path or name, or -1.</summary>
        internal static int SceneIndex(string name)
        {
            return buildList.FindIndex(s => s.Key == name || s.Key.EndsWith("/" + name));
        }

        internal static void LoadScene(int index)
        {
            if (index < 0 || index >= buildList.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = index;
        }

        internal static string ScenePath(int index)
        {
            return index >= 0 && index < buildList.Count ? buildList[index].Key : null;
        }

        private static void LoadNow(int index)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.persistent)
                {
                    DestroyNow(go);
                }
            }
            activeScene = index;
            int first = objects.Count;
            composing = true;
            try
            {
                buildList[index].Value();
            }
            finally
            {
                composing = false;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first).ToArray())
            {
                if (go.transform.parent == null && go.activeInHierarchy)
                {
                    Awaken(go);
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, startFrame = frame };
            routines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs a coroutine that belongs to the engine rather than to an object.</summary>
        internal static void Run(IEnumerator routine)
        {
            StartRoutine(null, routine);
        }

        private static void StepRoutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (!ReferenceEquals(c.owner, null) && (c.owner == null || !c.owner.gameObject.activeInHierarchy))
                {
                    routines.Remove(c);
                }
                else if (c.startFrame != frame)
                {
                    WWW www = c.waitFor as WWW;
                    if ((www == null || www.isDone) && Time.time >= c.resumeAt)
                    {
                        Step(c);
                    }
                }
            }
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
                LogException(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(c);
                return;
            }
            c.waitFor = c.routine.Current;
            WaitForSeconds wait = c.waitFor as WaitForSeconds;
            c.resumeAt = wait != null ? Time.time + wait.seconds - FrameTime / 2 : 0;
        }
    }
}

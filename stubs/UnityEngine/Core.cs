// Stand-in for the Unity engine (Unity 4 API): the object model (Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, ScriptableObject), coroutines, the frame loop (Engine) and the
// static services (Application, Time, Debug, Resources, SystemInfo). Only what the viewer calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, FlashPlayer = 15, NaCl = 12,
        MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21, BB10Player = 22
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown, Hungarian = Hugarian
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    public class Object
    {
        internal static readonly List<Object> s_Live = new List<Object>();
        static int s_NextId;
        int m_Id;
        internal bool m_Destroyed;
        string m_Name = string.Empty;

        public HideFlags hideFlags;

        public Object()
        {
            m_Id = ++s_NextId;
            s_Live.Add(this);
        }

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override int GetHashCode() { return m_Id; }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && m_Destroyed); }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t)
        {
            if (IsNull(o)) return;
            // A zero delay destroys the object here at once, mid-frame, so later lines in the same
            // method already see it as null; Unity delays any Destroy until after the current
            // Update loop.
            if (t <= 0f) o.DestroyNow();
            else Engine.After(t, () => { if (!IsNull(o)) o.DestroyNow(); });
        }
        public static void DestroyImmediate(Object o) { if (!IsNull(o)) o.DestroyNow(); }
        /// <summary>
        /// This does nothing here, and LoadLevel in this stub destroys nothing either; in Unity the
        /// call keeps the object alive when another level loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        public static Object Instantiate(Object original) { return original.CloneObject(); }

        internal virtual Object CloneObject() { return ShallowCopy(); }
        internal Object ShallowCopy()
        {
            Object o = (Object)MemberwiseClone();
            o.m_Id = ++s_NextId;
            s_Live.Add(o);
            return o;
        }

        static bool IsFindable(Object o)
        {
            if (o.m_Destroyed) return false;
            if (o is GameObject) return ((GameObject)o).activeInHierarchy;
            if (o is Component) return ((Component)o).gameObject.activeInHierarchy;
            return true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in s_Live.ToArray())
                if (type.IsInstanceOfType(o) && IsFindable(o)) return o;
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = s_Live.FindAll(o => type.IsInstanceOfType(o) && IsFindable(o));
            Object[] arr = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) arr[i] = found[i];
            return arr;
        }
    }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_Pending;
        internal GameObject m_GameObject;

        public Component() { m_GameObject = s_Pending; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type t) { return m_GameObject.GetComponent(t); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            // Destroying a Transform here destroys its whole GameObject; Unity refuses and logs an
            // error that the game object itself must be destroyed instead.
            if (this is Transform && !m_GameObject.m_Destroyed) { m_GameObject.DestroyNow(); return; }
            Behaviour b = this as Behaviour;
            if (b != null && b.m_bAwoken)
            {
                if (b.enabled && m_GameObject.activeInHierarchy) Engine.Send(b, "OnDisable");
                Engine.Send(b, "OnDestroy");
            }
            m_GameObject.m_Components.Remove(this);
            base.DestroyNow();
        }

        internal override Object CloneObject()
        {
            GameObject go = (GameObject)m_GameObject.CloneObject();
            return go.GetComponent(GetType());
        }
    }

    public class Behaviour : Component
    {
        bool m_bEnabled = true;
        internal bool m_bAwoken, m_bStarted;

        public bool enabled
        {
            get { return m_bEnabled; }
            set
            {
                if (m_bEnabled == value) return;
                m_bEnabled = value;
                if (m_bAwoken && gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return m_bEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type t)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(t, true);
            Engine.Send(o, "Awake");
            Engine.Send(o, "OnEnable");
            return o;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        readonly Transform m_Transform;
        bool m_bActiveSelf = true;
        /// <summary>
        /// Any string is accepted as a tag here; in Unity, setting a tag that is not defined in the
        /// tag manager throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)AddComponent(typeof(Transform));
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Light light { get { return GetComponent<Light>(); } }

        public bool activeInHierarchy
        {
            get { return m_bActiveSelf && !m_Destroyed && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_bActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_bActiveSelf = value;
            if (before != activeInHierarchy) Engine.ActivationChanged(this, !before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type t)
        {
            GameObject prev = Component.s_Pending;
            Component.s_Pending = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(t, true); }
            finally { Component.s_Pending = prev; }
            c.m_GameObject = this;
            m_Components.Add(c);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type t) { return m_Components.Find(c => t.IsInstanceOfType(c) && !c.m_Destroyed); }
        public T[] GetComponents<T>() { return m_Components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray(); }
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components) if (c is T) list.Add((T)(object)c);
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.CollectInChildren(list, includeInactive);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (Object o in s_Live.ToArray())
                {
                    GameObject go = o as GameObject;
                    if (go != null && !go.m_Destroyed && go.name == parts[0] && go.transform.parent == null)
                    {
                        Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                return null;
            }
            foreach (Object o in s_Live.ToArray())
            {
                GameObject go = o as GameObject;
                if (go != null && go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            foreach (Transform child in m_Transform.m_Children.ToArray()) child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            if (m_Transform.parent != null) m_Transform.parent.m_Children.Remove(m_Transform);
            m_Transform.m_Destroyed = true;
            s_Live.Remove(m_Transform);
            base.DestroyNow();
        }

        internal override Object CloneObject()
        {
            GameObject go = new GameObject(name + "(Clone)");
            go.tag = tag;
            go.layer = layer;
            go.m_bActiveSelf = m_bActiveSelf;
            Transform t = go.transform;
            t.localPosition = m_Transform.localPosition;
            t.localRotation = m_Transform.localRotation;
            t.localScale = m_Transform.localScale;
            foreach (Component c in m_Components)
            {
                if (c is Transform) continue;
                // MemberwiseClone shares every reference-type field (lists, arrays, class
                // instances) between original and copy, and references to objects inside the
                // cloned hierarchy still point at the originals; Unity deep-copies serialized data
                // and remaps such references to the clones.
                Component copy = (Component)c.ShallowCopy();
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Behaviour b = copy as Behaviour;
                if (b != null) { b.m_bAwoken = false; b.m_bStarted = false; }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                GameObject cc = (GameObject)child.gameObject.CloneObject();
                cc.name = child.gameObject.name;
                cc.transform.SetParentLocal(t);
            }
            if (go.activeInHierarchy)
                foreach (Component c in go.m_Components.ToArray()) if (c is Behaviour) Engine.Wake((Behaviour)c);
            return go;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        Transform m_Parent;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                Vector3 scale = lossyScale;
                SetParentLocal(value);
                position = pos;
                rotation = rot;
                Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
        }

        internal void SetParentLocal(Transform p)
        {
            bool before = gameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (before != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !before);
        }

        public int childCount { get { return m_Children.Count; } }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_Children.Find(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WakeTime;
        internal bool m_bDone;
    }

    /// <summary>The stand-in's frame loop: the host (or a test) calls RunFrame or Run.</summary>
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by this fixed step, however long the frame really took; in
        /// Unity, deltaTime and time follow the measured frame time.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<float, Action>> s_Timers = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, MethodInfo> s_Messages = new Dictionary<string, MethodInfo>();
        internal static bool s_bQuitRequested;
        public static bool IsRunning { get; private set; }
        public static int FrameCount { get; private set; }

        /// <summary>True once Application.Quit was called (the loop then ends after the frame).</summary>
        public static bool QuitRequested { get { return s_bQuitRequested; } }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (s_Messages.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; break; }
            s_Messages[key] = m;
            return m;
        }

        internal static bool Send(Object target, string name)
        {
            MethodInfo m = FindMessage(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, new object[m.GetParameters().Length]);
                if (r is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.m_bAwoken)
            {
                b.m_bAwoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (nowActive && b.gameObject.activeInHierarchy) Wake(b);
                else if (!nowActive && b.m_bAwoken && b.enabled)
                {
                    Send(b, "OnDisable");
                    StopCoroutines(b as MonoBehaviour);
                }
            }
        }

        internal static void After(float seconds, Action a) { s_Timers.Add(new KeyValuePair<float, Action>(Time.time + seconds, a)); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner)
                {
                    c.m_bDone = true;
                    s_Coroutines.Remove(c);
                }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            while (!c.m_bDone)
            {
                if (!c.m_Owner || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); continue; }
                c.m_Wait = y;
                if (y is WaitForSeconds) c.m_WakeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_bDone = true;
            s_Coroutines.Remove(c);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_bDone) continue;
                object w = c.m_Wait;
                bool ready;
                if (endOfFrame) ready = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= c.m_WakeTime;
                else if (w is Coroutine) ready = ((Coroutine)w).m_bDone;
                else if (w is WWW) ready = ((WWW)w).isDone;
                else ready = true;
                if (ready) Step(c);
            }
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (Object o in Object.s_Live.ToArray())
            {
                Behaviour b = o as Behaviour;
                if (b != null && b.m_bAwoken && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy) list.Add(b);
            }
            return list;
        }

        static void SendAll(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
                if (!b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, OnGUI per queued event and for Repaint, end of frame.</summary>
        public static void RunFrame()
        {
            FrameCount++;
            Time.Advance(Time.deltaTime);
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_bStarted) continue;
                b.m_bStarted = true;
                Send(b, "Start");
            }
            foreach (KeyValuePair<float, Action> t in s_Timers.ToArray())
                if (Time.time >= t.Key) { s_Timers.Remove(t); t.Value(); }
            SendAll("Update");
            ResumeCoroutines(false);
            SendAll("LateUpdate");
            List<Event> events = Event.TakeQueue();
            events.Add(new Event { type = EventType.Repaint, mousePosition = Input.GuiMousePosition });
            foreach (Event e in events)
            {
                EventType t = e.type;
                SendGUI(new Event { type = EventType.Layout, mousePosition = e.mousePosition });
                e.type = t;
                SendGUI(e);
            }
            Event.current = null;
            ResumeCoroutines(true);
            Input.EndFrame();
            if (s_bQuitRequested)
            {
                SendAll("OnApplicationQuit");
                IsRunning = false;
            }
        }

        static void SendGUI(Event e)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.m_Destroyed || !b.enabled || !b.gameObject.activeInHierarchy || FindMessage(b.GetType(), "OnGUI") == null) continue;
                Event.current = e;
                GUI.skin = null;
                GUI.matrix = Matrix4x4.identity;
                GUI.color = Color.white;
                GUI.enabled = true;
                GUI.changed = false;
                Send(b, "OnGUI");
            }
        }

        /// <summary>Runs frames until Application.Quit (or maxFrames); returns the frames run.</summary>
        public static int Run(int maxFrames)
        {
            IsRunning = true;
            int n = 0;
            while (IsRunning && n < maxFrames) { RunFrame(); n++; }
            IsRunning = false;
            return n;
        }

        /// <summary>Destroys every object and clears all state (between tests).</summary>
        public static void Reset()
        {
            foreach (Object o in Object.s_Live.ToArray()) if (o is GameObject && ((GameObject)o).transform.parent == null) o.DestroyNow();
            Object.s_Live.Clear();
            s_Coroutines.Clear();
            s_Timers.Clear();
            s_bQuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            GUIUtility.Reset();
            Event.TakeQueue();
        }
    }

    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static float s_Time;
        public static float time { get { return s_Time; } }
        /// <summary>When above 0, each frame advances time by 1/captureFramerate instead of the fixed step.</summary>
        public static int captureFramerate { get; set; }
        public static float deltaTime { get { return captureFramerate > 0 ? 1f / captureFramerate : Engine.FrameTime; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        internal static void Advance(float dt) { s_Time += dt; }
        internal static void Reset() { s_Time = 0f; captureFramerate = 0; }
    }

    public static class Debug
    {
        static bool s_bInCallback;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.LogCallback cb = Application.s_LogCallback;
            if (cb == null || s_bInCallback) return;
            s_bInCallback = true;
            try { cb(text, Environment.StackTrace, type); }
            finally { s_bInCallback = false; }
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback s_LogCallback;
        static string s_DataPath, s_PersistentPath;

        public static string dataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    string exe = entry != null ? Path.GetFileNameWithoutExtension(entry.Location) : "Viewer";
                    s_DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe + "_Data").Replace('\\', '/');
                    Directory.CreateDirectory(s_DataPath);  // a player's data folder is there from the start
                }
                return s_DataPath;
            }
            set { s_DataPath = value; }
        }
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentPath == null)
                    s_PersistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".misaria").Replace('\\', '/');
                Directory.CreateDirectory(s_PersistentPath);
                return s_PersistentPath;
            }
            set { s_PersistentPath = value; }
        }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string absoluteURL { get { return string.Empty; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        /// <summary>
        /// The platform is fixed, whatever the operating system really is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
        public static string loadedLevelName { get; private set; } = string.Empty;
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = System.Globalization.CultureInfo.CurrentCulture.EnglishName.Split(' ')[0];
                // Cultures whose English name does not start with an enum member name give English
                // here; Unity reports Unknown for a language it does not recognise.
                return Enum.IsDefined(typeof(SystemLanguage), lang) ? (SystemLanguage)Enum.Parse(typeof(SystemLanguage), lang) : SystemLanguage.English;
            }
        }

        public static void Quit() { Engine.s_bQuitRequested = true; }
        public static void RegisterLogCallback(LogCallback cb) { s_LogCallback = cb; }
        public static void ExternalCall(string function, params object[] args) { }
        // The player has no level files here: loading a level only records its name.
        public static void LoadLevel(string name) { loadedLevelName = name; Debug.Log("LoadLevel " + name); }
        public static void CaptureScreenshot(string path)
        {
            // The file is written at once from a new texture of the screen size, not from anything
            // rendered; Unity captures the rendered frame at the end of the frame.
            File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.OSVersion.Platform.ToString(); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        /// <summary>
        /// The graphics device names and the shader level of 30 are fixed values, not read from any
        /// device.
        /// </summary>
        public static string graphicsDeviceName { get { return "Stand-in"; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "Stand-in"; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    /// <summary>Resources.Load finds the placeholder images in the Resources folder beside the program.</summary>
    public static class Resources
    {
        static readonly string s_Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        /// <summary>
        /// Only .png and .jpg files directly under the Resources folder beside the program are
        /// found, each as a new Texture2D named after the last path part; Unity loads assets of any
        /// type built from Resources folders.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (string ext in new[] { ".png", ".jpg" })
            {
                string file = Path.Combine(s_Folder, path + ext);
                if (!File.Exists(file)) continue;
                Texture2D tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = Path.GetFileName(path);
                return tex;
            }
            return null;
        }
        /// <summary>
        /// This does nothing; Unity unloads assets that nothing references and returns an
        /// AsyncOperation for it.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }
}

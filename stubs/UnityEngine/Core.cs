// A plain stand-in for the Unity engine: objects, hierarchy, components, messages and the frame
// loop, with only the members the game scripts use. It is not Unity; it lets the scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object o)
        {
            if (!IsNull(o) && !Engine.toDestroy.Contains(o)) Engine.toDestroy.Add(o);
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            // Only GameObjects can be cloned here, unlike Unity, which also instantiates
            // components and other assets.
            if (go == null) throw new UnityException("only GameObjects can be instantiated here");
            // The copy keeps the name, active flag, layer, tag and children, but each copied
            // object gets only a fresh transform at the origin. Unity copies every component with
            // its field values, along with the transform's position, rotation and scale.
            GameObject clone = go.Clone(null);
            clone.name = go.name + "(Clone)";
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> all = new List<T>();
            foreach (GameObject root in Engine.roots.ToList())
                foreach (GameObject go in root.SelfAndDescendants())
                {
                    if (!go.activeInHierarchy) continue;
                    if (go is T t) all.Add(t);
                    else all.AddRange(go.components.OfType<T>());
                }
            return all.ToArray();
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool inScene;
        public int layer;
        public string tag = "Untagged";
        public Transform transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (inScene) Engine.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Activating an object sends Awake to behaviours that have not yet awoken, but it
            // never sends OnEnable or OnDisable, which Unity sends on activation and deactivation.
            activeSelf = value;
            if (value && activeInHierarchy)
                foreach (GameObject go in SelfAndDescendants())
                    if (go.activeInHierarchy)
                        foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) mb.Wake();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in transform.children.ToList())
                foreach (GameObject d in c.gameObject.SelfAndDescendants()) yield return d;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                if (activeInHierarchy) mb.Wake();
            }
            return c;
        }

        // A scene or a model would hold these components; here they are attached on first use.
        static readonly Type[] attachedOnUse = {
            typeof(UI.Text), typeof(UI.Image), typeof(UI.Button), typeof(UI.InputField),
            typeof(UI.Slider), typeof(UI.Shadow), typeof(Animation) };

        public T GetComponent<T>() where T : class
        {
            object c = GetComponent(typeof(T));
            // For the listed types a missing component is added on demand, so their lookups never
            // give null. Unity returns null when the component is missing.
            if (c == null && attachedOnUse.Contains(typeof(T))) c = AddComponent(typeof(T));
            return (T)c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return SelfAndDescendants().Where(g => g == this || g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        /// <summary>
        /// In this stub, any tag with no active match gives null. Unity throws for a tag that is
        /// not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in Engine.roots.ToList())
                foreach (GameObject go in root.SelfAndDescendants())
                    if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            bool found = false;
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                // Only public instance methods are found, unlike Unity, whose SendMessage also
                // reaches private methods.
                MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                if (m == null) continue;
                found = true;
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            // A message with no receiver throws here, unlike Unity, which by default logs an error
            // and carries on.
            if (!found) throw new UnityException("SendMessage " + methodName + " has no receiver");
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject clone = new GameObject(name, inScene || parent == null);
            clone.activeSelf = activeSelf;
            clone.layer = layer;
            clone.tag = tag;
            if (parent != null) clone.transform.SetParent(parent, false);
            foreach (Transform c in transform.children) c.gameObject.Clone(clone.transform);
            return clone;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject { get { return owner; } internal set { owner = value; } }
        public Transform transform { get { return owner.transform; } }
        public new string name { get { return owner.name; } set { owner.name = value; } }
        public T GetComponent<T>() where T : class { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return owner.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() where T : class { return owner.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so turning it off only stops Frame from calling Start, Update and
        /// OnGUI. Unity also sends OnDisable and OnEnable when it changes.
        /// </summary>
        public bool enabled = true;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal List<Transform> children = new List<Transform>();
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value); }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        /// <summary>
        /// The worldPositionStays argument is ignored, and the stored position, rotation and scale
        /// never change on reparenting. Unity recomputes the local values against the new parent.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parentT != null) parentT.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (gameObject.inScene) Engine.roots.Add(gameObject);
            if (p != null && p.gameObject.inScene && !gameObject.inScene)
                foreach (GameObject g in gameObject.SelfAndDescendants()) g.inScene = true;
            if (gameObject.activeInHierarchy) gameObject.SetActive(true);
        }

        public void SetAsLastSibling()
        {
            List<Transform> list = parentT != null ? parentT.children : null;
            if (list == null) return;
            list.Remove(this);
            list.Add(this);
        }

        // The scene is not written: a child that is looked up and absent is made (active).
        public Transform Find(string n)
        {
            Transform t = children.FirstOrDefault(c => c.gameObject.name == n && !c.destroyed);
            if (t != null) return t;
            GameObject go = new GameObject(n, gameObject.inScene);
            go.transform.SetParent(this, false);
            return go.transform;
        }

        public Transform FindChild(string n) { return Find(n); }

        public void LookAt(Vector3 target)
        {
            // Points the forward axis at the target: yaw about y, then pitch (world up stays up).
            Vector3 d = target - position;
            if (d.x == 0 && d.y == 0 && d.z == 0) return;
            double pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI;
            rotation = Quaternion.Euler((float)pitch, (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
        }

        public void Translate(Vector3 v) { position = position + rotation * v; }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            Engine.Message(this, "Awake");
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { target = this, method = methodName, at = Engine.time + time });
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(p => p.target == (object)this); }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(p => p.target == (object)this && p.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Any(p => p.target == (object)this && p.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;

        internal void Step()
        {
            if (done) return;
            // The routine advances one step each frame, whatever it yielded. A WaitForSeconds or a
            // nested coroutine does not delay it as it would in Unity.
            if (owner == null || !routine.MoveNext()) done = true;
        }
    }

    /// <summary>The frame loop the host drives: messages, timers, coroutines, deferred destroy and scene loads.</summary>
    public static class Engine
    {
        internal class Pending { public MonoBehaviour target; public string method; public float at; }

        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> toDestroy = new List<Object>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int levelToLoad = -1;
        internal static float time;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions thrown by scripts' messages, timers and coroutines, as Unity's console lists them.</summary>
        public static List<string> Errors = new List<string>();

        static void Fault(string where, Exception e)
        {
            Errors.Add(where + ": " + e);
            Debug.Log(where + ": " + e);
        }

        internal static MethodInfo Find(Type t, string name)
        {
            if (messages.TryGetValue((t, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type c = t; c != null && m == null; c = c.BaseType)
                m = c.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(t, name)] = m;
            return m;
        }

        internal static void Message(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name);
            if (m == null) return;
            // As in Unity, an exception in one script's message is logged and the frame goes on.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Fault(mb.GetType().Name + "." + name, e.InnerException); }
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>Loads a registered scene at once (the host's first load).</summary>
        public static void LoadScene(int index)
        {
            foreach (GameObject root in roots.ToList()) Object.Destroy(root);
            FlushDestroy();
            invokes.Clear();
            coroutines.Clear();
            scenes[index]();
        }

        /// <summary>Runs one frame with the given step in seconds.</summary>
        public static void Frame(float step)
        {
            Time.deltaTime = step;
            time += step;
            GUI.labels.Clear();
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.started) { mb.started = true; Message(mb, "Start"); }
                if (!mb.destroyed) Message(mb, "Update");
            }
            foreach (Pending p in invokes.Where(p => p.at <= time).ToList())
            {
                invokes.Remove(p);
                if (!p.target.destroyed)
                {
                    MethodInfo m = Find(p.target.GetType(), p.method);
                    try { if (m != null) m.Invoke(p.target, null); }
                    catch (TargetInvocationException e) { Fault(p.target.GetType().Name + "." + p.method, e.InnerException); }
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed) c.done = true;
                // A coroutine on an inactive object only pauses here and resumes when the object
                // is reactivated. In Unity, deactivating the object stops its coroutines for good.
                try { if (c.owner.gameObject.activeInHierarchy) c.Step(); }
                catch (Exception e) { c.done = true; Fault(c.owner.GetType().Name + " coroutine", e); }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (MonoBehaviour mb in behaviours.ToList())
                if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Message(mb, "OnGUI");
            FlushDestroy();
            if (levelToLoad >= 0)
            {
                int level = levelToLoad;
                levelToLoad = -1;
                LoadScene(level);
            }
        }

        /// <summary>Sends OnApplicationQuit to every behaviour, as Unity does when the player quits.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToList()) if (!mb.destroyed) Message(mb, "OnApplicationQuit");
        }

        internal static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                List<Object> list = toDestroy.ToList();
                toDestroy.Clear();
                foreach (Object o in list)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject go)
                    {
                        foreach (GameObject g in go.SelfAndDescendants().ToList())
                            foreach (Component c in g.components.ToList()) Kill(c);
                        foreach (GameObject g in go.SelfAndDescendants().ToList()) g.destroyed = true;
                        if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                        roots.Remove(go);
                    }
                    else if (o is Component c) { Kill(c); c.gameObject.components.Remove(c); }
                }
            }
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                if (mb.awoken) Message(mb, "OnDestroy");
                invokes.RemoveAll(p => p.target == (object)mb);
            }
            c.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time { get { return Engine.time; } }
    }

    public static class Debug
    {
        public static bool quiet;
        public static void Log(object message)
        {
            if (!quiet) Console.Error.WriteLine(message);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}

// Stand-in for the UnityEngine engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour), written from src/'s calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName = "";
        internal bool destroyed;
        public HideFlags hideFlags;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() => destroyed = true;
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.sceneName = EngineHost.KeptScene;
        }

        public static Object Instantiate(Object original) => Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = ObjectCloner.CopyAsset(original);
                copy.id = ++nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = ObjectCloner.CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            if (src.transform.parentT != null) { clone.transform.localPosition = src.transform.position; clone.transform.localRotation = src.transform.rotation; clone.transform.localScale = src.transform.lossyScale; }
            if (parent) clone.transform.SetParent(parent, worldStays);
            if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
            clone.self = src.self;
            if (clone.activeInHierarchy && EngineHost.loadingScene == null) clone.WakeTree();
            return map[original];
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var active = EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy);
            if (type.IsAssignableFrom(typeof(GameObject))) return active.ToArray();
            return active.SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, asset;
        internal string sceneName;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            sceneName = EngineHost.CurrentScene;
            var prev = EngineHost.constructing;
            EngineHost.constructing = (this, typeof(RectTransform));
            try { transform = new RectTransform(); } finally { EngineHost.constructing = prev; }
            components.Add(transform);
            EngineHost.objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());

        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform.parentT == null ? !asset : transform.parentT.gameObject.activeInHierarchy);
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetSceneByName(transform.root.gameObject.sceneName);
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool before = activeInHierarchy;
            self = value;
            if (before != activeInHierarchy) Propagate(!before);
        }

        // Runs OnEnable/Awake or OnDisable down the tree after activeInHierarchy changed.
        internal void Propagate(bool on)
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.destroyed) continue;
                if (on) { if (!mb.awoken) mb.Wake(); else if (mb.enabled) EngineHost.Call(mb, "OnEnable"); }
                else { if (mb.awoken && mb.enabled) EngineHost.Call(mb, "OnDisable"); EngineHost.StopCoroutines(mb, null); }
            }
            foreach (Transform c in transform.children.ToArray())
                if (c.gameObject.self) c.gameObject.Propagate(on);
        }

        internal void WakeTree()
        {
            foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.awoken && !mb.destroyed && activeInHierarchy) mb.Wake();
            foreach (Transform c in transform.children.ToArray())
                if (c.gameObject.activeInHierarchy) c.gameObject.WakeTree();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            Component c = Create(type);
            if (c is MonoBehaviour mb && activeInHierarchy && EngineHost.loadingScene == null) mb.Wake();
            return c;
        }

        internal Component Create(Type type)
        {
            var prev = EngineHost.constructing;
            EngineHost.constructing = (this, type);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); } finally { EngineHost.constructing = prev; }
            if (c is MonoBehaviour && !ObjectCloner.EngineSide(type)) ObjectCloner.InitSerialized(c);
            components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Add(mb);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren(includeInactive).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren(includeInactive).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => InChildren(includeInactive).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.parentT)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T found && !c.destroyed) return found;
            return default;
        }

        IEnumerable<Component> InChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components.ToArray()) if (!c.destroyed) yield return c;
            foreach (Transform t in transform.children.ToArray())
                foreach (var c in t.gameObject.InChildren(includeInactive)) yield return c;
        }

        public static GameObject Find(string name)
        {
            foreach (var g in EngineHost.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (!name.Contains('/')) { if (g.name == name) return g; }
                else if (g.transform.parentT == null)
                {
                    Transform t = g.transform.Find(name.Substring(name.IndexOf('/') + 1));
                    if (g.name == name.Substring(0, name.IndexOf('/')) && t && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.objects.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();

        internal override void DestroyNow()
        {
            if (destroyed) return;
            bool wasActive = activeInHierarchy;
            foreach (var c in components.ToArray()) c.Remove(wasActive);
            foreach (Transform t in transform.children.ToArray()) t.gameObject.DestroyNow();
            destroyed = transform.destroyed = EngineHost.dirty = true;
            transform.Detach();
        }
    }

    public class Component : Object
    {
        internal readonly GameObject go;
        protected Component() { if (EngineHost.constructing.type == GetType()) go = EngineHost.constructing.go; }

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => go.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        internal override void DestroyNow()
        {
            if (destroyed || this is Transform) return;
            Remove(go.activeInHierarchy);
        }

        internal void Remove(bool wasActive)
        {
            if (this is MonoBehaviour mb)
            {
                if (wasActive && mb.awoken && mb.enabled) EngineHost.Call(mb, "OnDisable");
                EngineHost.StopCoroutines(mb, null);
                mb.CancelInvoke();
                if (mb.awoken) EngineHost.Call(mb, "OnDestroy");
            }
            destroyed = EngineHost.dirty = true;
            if (!(this is Transform)) go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject.activeInHierarchy)
                    EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal MethodInfo[] loop;

        public static void print(object message) => Debug.Log(message);

        internal void Wake()
        {
            awoken = true;
            EngineHost.Call(this, "Awake");
            if (!destroyed && enabled && gameObject.activeInHierarchy) EngineHost.Call(this, "OnEnable");
            EngineHost.pendingStart.Add(this);
        }

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add(new EngineHost.Timer { mb = this, method = methodName, due = Time.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) => EngineHost.invokes.Add(new EngineHost.Timer { mb = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke() => EngineHost.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvokes(this, methodName);
        public bool IsInvoking() => EngineHost.invokes.Any(i => i.mb == (object)this);
        public bool IsInvoking(string methodName) => EngineHost.invokes.Any(i => i.mb == (object)this && i.method == methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, routine = routine };
            EngineHost.coroutines.Add(co);
            EngineHost.Advance(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = EngineHost.Find(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);
    }
}

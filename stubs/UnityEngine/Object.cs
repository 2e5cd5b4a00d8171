// Stand-in for the Unity engine (UnityEngine): objects, components and their lifecycle, run by UnityHost.
// Written from the project's calls; only the members src/ uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value ?? string.Empty; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && destroyed); }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            UnityHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) UnityHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.SetScene(UnityHost.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = (T)CloneObject(original);
            Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in UnityHost.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T t) return t;
            }
            return null;
        }

        /// <summary>Every live object of the type, active or not (the host's look-up).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (GameObject go in UnityHost.LiveObjects())
                foreach (Component c in go.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        static Object CloneObject(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return go.CloneTree();
            if (original is Component comp) return comp.gameObject.CloneTree().components[comp.gameObject.components.IndexOf(comp)];
            Object copy = (Object)original.MemberwiseClone();
            // Any other object is copied member by member, so a list or array field stays shared
            // with the original; Unity's Instantiate copies serialized fields into new values.
            typeof(Object).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(copy, ++nextId);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
        internal void NewId() { typeof(Object).GetField("id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, ++nextId); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal Scene scene;
        internal bool isAsset;        // a prefab or placeholder asset: not in any scene, runs nothing
        internal bool lenient;        // a placeholder: GetComponent adds, transform.Find adds
        internal int placeholderDepth;
        internal readonly int order;
        static int nextOrder;

        public Transform transform { get; internal set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        public int layer { get; set; }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            order = ++nextOrder;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObjectRef = this;
            components.Add(transform);
            scene = UnityHost.SceneForNewObjects();
            UnityHost.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                // a prefab's children (made under an asset placeholder) are part of the asset: they run nothing
                for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag || t.gameObject.isAsset) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) UnityHost.ActiveChanged(this, nowActive);
        }

        internal void SetScene(Scene s)
        {
            scene = s;
            foreach (Transform c in transform.children) c.gameObject.SetScene(s);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (!(transform is RectTransform) && type == typeof(RectTransform)) transform.BecomeRect();
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (lenient) UnityHost.FillSerializedFields(c, placeholderDepth + 1);
            UnityHost.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            if (lenient && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                return AddComponent(type);
            return null;
        }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            // The object's own components are returned even when it is inactive and
            // includeInactive is false; in that case Unity returns a component only from an active
            // object.
            foreach (Component c in components) if (c is T t) return t;
            foreach (Transform child in transform.children)
                if (includeInactive || child.gameObject.activeInHierarchy)
                {
                    T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                    if (found != null) return found;
                }
            return default(T);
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
            if (!includeInactive && !activeInHierarchy && !isAsset) return;
            foreach (Component c in components) if (c is T t) list.Add(t);
            foreach (Transform child in transform.children) child.gameObject.CollectInChildren(list, includeInactive);
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public static GameObject Find(string name) { return UnityHost.FindActive(name); }

        internal GameObject CloneTree()
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyNode(map, UnityHost.SceneForNewObjects());
            copy.name = name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Value is Component c && !(c is Transform)) UnityHost.RemapReferences(c, map);
            UnityHost.Instantiated(copy);
            return copy;
        }

        GameObject CopyNode(Dictionary<Object, Object> map, Scene targetScene)
        {
            GameObject copy = (GameObject)ShallowCopy();
            copy.NewId();
            typeof(GameObject).GetField("components", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(copy, new List<Component>());
            copy.isAsset = false;
            copy.scene = targetScene;
            map[this] = copy;
            Transform t = transform.CopyFor(copy);
            copy.transform = t;
            copy.components.Add(t);
            map[transform] = t;
            foreach (Component c in components)
            {
                if (c is Transform) continue;
                Component cc = (Component)c.ShallowCopy();
                cc.NewId();
                cc.gameObjectRef = copy;
                cc.ResetRuntimeState();
                copy.components.Add(cc);
                map[c] = cc;
            }
            UnityHost.Register(copy);
            foreach (Transform child in transform.children)
            {
                GameObject cc = child.gameObject.CopyNode(map, targetScene);
                cc.transform.parentRef = t;
                t.children.Add(cc.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;
        public GameObject gameObject { get { return gameObjectRef; } }
        public Transform transform { get { return gameObjectRef?.transform; } }
        public override string name { get { return gameObjectRef != null ? gameObjectRef.name : base.name; } set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; } }
        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
        internal virtual void ResetRuntimeState() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy) UnityHost.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledCalled;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        internal override void ResetRuntimeState()
        {
            awoken = started = enabledCalled = false;
            coroutines = new List<Coroutine>();
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return new Coroutine(this, routine) { done = true };
            }
            Coroutine co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in coroutines.ToArray()) if (co.Holds(routine)) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }
        public Transform root { get { Transform t = this; while (t.parentRef != null) t = t.parentRef; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public int GetSiblingIndex() { return parentRef != null ? parentRef.children.IndexOf(this) : UnityHost.RootIndex(gameObject); }
        public void SetSiblingIndex(int index)
        {
            // On a root object this does nothing, while Unity reorders root objects within their
            // scene.
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Insert(Math.Max(0, Math.Min(index, parentRef.children.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef) return;
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                if (gameObject.scene != newParent.gameObject.scene) gameObject.SetScene(newParent.gameObject.scene);
                if (newParent.gameObject.isAsset) gameObject.isAsset = true;
            }
            // Only the world position is kept here; with worldPositionStays true Unity also keeps
            // the world rotation and scale.
            if (worldPositionStays) position = world;
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) UnityHost.ActiveChanged(gameObject, nowActive);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
                if (next == null)
                {
                    if (!t.gameObject.lenient) return null;
                    next = UnityHost.Placeholder(part, t.gameObject.placeholderDepth, t).transform;
                }
                t = next;
            }
            return t;
        }

        public Vector3 position
        {
            get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
            set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
            set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public void LookAt(Transform target) { LookAt(target.position); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        internal virtual Transform CopyFor(GameObject owner)
        {
            Transform t = (Transform)ShallowCopy();
            t.NewId();
            t.gameObjectRef = owner;
            t.parentRef = null;
            t.children = new List<Transform>();
            return t;
        }
        internal void BecomeRect()
        {
            RectTransform r = new RectTransform();
            r.gameObjectRef = gameObjectRef;
            r.parentRef = parentRef;
            r.children = children;
            r.localPosition = localPosition; r.localRotation = localRotation; r.localScale = localScale;
            foreach (Transform c in children) c.parentRef = r;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(this)] = r;
            GameObject go = gameObjectRef;
            go.components[go.components.IndexOf(this)] = r;
            go.transform = r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// Here anchoredPosition is only localPosition's x and y, ignoring the anchors, the pivot
        /// and the parent's size, which Unity takes into account.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}

// Stand-in for the Unity engine's player loop: the one static host class that the player and the tests call.
// It runs frames on simulated time, calls the lifecycle messages, builds scenes from the scene table,
// and makes the blank placeholders that stand in for scenes, prefabs and art that don't ship.
// Nothing in src/ calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        /// <summary>
        /// Every frame advances the clock by this fixed step, however long the frame really took;
        /// Unity's frame time follows the real clock instead.
        /// </summary>
        public const float FrameStep = 1f / 60f;
        const int MaxPlaceholderDepth = 3;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneTable = new Dictionary<string, Action>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        internal static readonly List<Scene> loadedScenes = new List<Scene>();
        internal static Scene activeScene;
        internal static Scene loadingScene;
        static List<GameObject> building;
        static int sceneHandles;

        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1);

        /// <summary>Exceptions thrown by the game's scripts (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Where Debug.Log lines go.</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Clears every object and scene, sets the data folder, restarts time.</summary>
        public static void Reset(string dataFolder)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance); // Mono's code pages (shift_jis)
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed) DestroyNow(go, false);
            objects.Clear(); behaviours.Clear(); pendingDestroy.Clear(); nextFrame.Clear();
            loadedScenes.Clear(); Exceptions.Clear();
            Resources.ClearCache();
            activeScene = loadingScene = NewScene("");
            loadedScenes.Add(activeScene);
            Directory.CreateDirectory(dataFolder);
            Application.persistentDataPath = dataFolder;
            PlayerPrefs.Reload();
            Time.Restart();
            Input.Clear();
            // the rest of a new process's engine state
            Screen.SetResolution(1080, 1920, true);
            Input.mousePosition = new Vector3(540f, 960f, 0f);
            Application.targetFrameRate = -1;
            Application.OpenedUrls.Clear();
            EventSystems.EventSystem.current = null;
        }

        static readonly Dictionary<string, Action<GameObject>> prefabTable = new Dictionary<string, Action<GameObject>>();
        /// <summary>A prefab that doesn't ship: its placeholder gets these components when Resources first loads it.</summary>
        public static void RegisterPrefab(string path, Action<GameObject> build) { prefabTable[path] = build; }
        static int buildingPrefab;
        internal static void BuildPrefab(string path, GameObject placeholder)
        {
            if (!prefabTable.TryGetValue(path, out Action<GameObject> build)) return;
            int from = filled.Count;
            buildingPrefab++;
            try { Guard(() => build(placeholder)); }
            finally { buildingPrefab--; DropReplacedPlaceholders(from); }
        }

        /// <summary>A scene of the scene table: builds its root objects with SceneObject.</summary>
        public static void RegisterScene(string name, Action build) { sceneTable[name] = build; }

        /// <summary>Creates a scene object (a lenient placeholder) at a path such as "Canvas/Panel", with these components.</summary>
        public static GameObject SceneObject(string path, params Type[] components)
        {
            Transform parent = null;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                Transform found = null;
                IEnumerable<Transform> candidates = parent == null
                    ? objects.Where(o => !o.destroyed && !o.isAsset && o.scene == loadingScene && o.transform.parent == null).Select(o => o.transform)
                    : parent.children;
                foreach (Transform t in candidates) if (t.gameObject.name == parts[i]) { found = t; break; }
                if (found == null) found = Placeholder(parts[i], 0, parent).transform;
                parent = found;
            }
            foreach (Type t in components) parent.gameObject.AddComponent(t);
            return parent.gameObject;
        }

        /// <summary>Calls every [RuntimeInitializeOnLoadMethod] method of the assembly.</summary>
        public static void RunInitializeOnLoadMethods(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null) Guard(() => m.Invoke(null, null));
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end of frame, Destroy.</summary>
        public static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            foreach (Action a in nextFrame.ToArray()) { nextFrame.Remove(a); Guard(a); }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && Runs(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Runs(mb)) Call(mb, "Update");
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine co in mb.coroutines.ToArray()) StepCoroutine(co, false);
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Runs(mb)) Call(mb, "LateUpdate");
            foreach (MonoBehaviour mb in behaviours.ToArray())
                foreach (Coroutine co in mb.coroutines.ToArray()) StepCoroutine(co, true);
            foreach (KeyValuePair<Object, float> d in pendingDestroy.ToArray())
                if (d.Value <= Time.time) { pendingDestroy.Remove(d); if (!d.Key.destroyed) DestroyNow(d.Key); }
            Input.EndFrame();
        }

        /// <summary>Calls an action at the start of the next frame (scene loads, web answers).</summary>
        internal static void AtNextFrame(Action a) { nextFrame.Add(a); }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject != null && mb.gameObject.activeInHierarchy; }

        static void StepCoroutine(Coroutine co, bool endOfFrame)
        {
            try { co.Step(endOfFrame); }
            catch (Exception e) { co.done = true; co.owner?.coroutines.Remove(co); Report(e); }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (methodCache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here,
                // including Awake, Update and LateUpdate. Unity runs only Start and some event
                // messages as coroutines.
                if (result is IEnumerator routine && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
        }

        // ---- objects ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (building != null) building.Add(go);
        }

        internal static Scene SceneForNewObjects() { return building != null ? loadingScene : activeScene; }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray()) if (!go.destroyed && !go.isAsset) yield return go;
        }

        internal static int RootIndex(GameObject go)
        {
            int i = 0;
            foreach (GameObject o in LiveObjects())
            {
                if (o.transform.parent != null || o.scene != go.scene) continue;
                if (o == go) return i;
                i++;
            }
            return -1;
        }

        internal static GameObject FindActive(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.parent;
                    ok = t != null && t.gameObject.name == parts[i];
                }
                if (ok && rooted && t.parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        /// <summary>A blank, lenient object standing in for something a scene, a prefab or art would hold.</summary>
        public static GameObject Placeholder(string name, int depth = 0, Transform parent = null)
        {
            GameObject go = new GameObject(name, true);
            go.lenient = true;
            go.placeholderDepth = depth;
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        internal static GameObject AssetPlaceholder(string name)
        {
            GameObject go = new GameObject(name, true) { isAsset = true, lenient = true };
            objects.Remove(go);
            building?.Remove(go);
            return go;
        }

        // the placeholders a scene's or prefab's fields got while it is built
        static readonly List<KeyValuePair<KeyValuePair<Component, FieldInfo>, GameObject>> filled = new List<KeyValuePair<KeyValuePair<Component, FieldInfo>, GameObject>>();

        // the placeholders filled in since `from` whose field the scene or prefab then set or emptied go again
        static void DropReplacedPlaceholders(int from)
        {
            for (bool again = true; again;)
            {
                again = false;
                for (int i = from; i < filled.Count; i++)
                {
                    KeyValuePair<KeyValuePair<Component, FieldInfo>, GameObject> p = filled[i];
                    if (p.Value.destroyed) continue;
                    object now = p.Key.Value.GetValue(p.Key.Key);
                    if (p.Key.Key.destroyed || (!ReferenceEquals(now, p.Value) && !((now as Component)?.gameObject == p.Value))) { DestroyNow(p.Value, false); again = true; }
                }
            }
            filled.RemoveRange(from, filled.Count - from);
        }

        /// <summary>Fills the null serialized Object-typed fields of a project component, as a scene or prefab would.</summary>
        internal static void FillSerializedFields(Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(UnityHost).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.GetValue(c) != null) continue;
                    object value = SerializedDefault(f.FieldType, f.Name, depth, c.gameObject);
                    if (value != null) f.SetValue(c, value);
                    GameObject holder = (value as GameObject) ?? (value as Component)?.gameObject;
                    if ((building != null || buildingPrefab > 0) && holder != null) filled.Add(new KeyValuePair<KeyValuePair<Component, FieldInfo>, GameObject>(new KeyValuePair<Component, FieldInfo>(c, f), holder));
                }
            }
        }

        // a field's placeholder: a scene object, or while a prefab is built another asset (a prefab refers to no scene)
        static GameObject FieldHolder(string name, int depth)
        {
            if (buildingPrefab == 0) return Placeholder(name, depth, null);
            GameObject go = AssetPlaceholder(name);
            go.placeholderDepth = depth;
            return go;
        }

        static object SerializedDefault(Type type, string name, int depth, GameObject owner)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            // An unset Object-typed field gets a new blank placeholder here, up to
            // MaxPlaceholderDepth levels deep. Unity leaves a field that the scene or prefab
            // didn't assign as a null reference.
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (depth > MaxPlaceholderDepth || type == typeof(TextAsset) || type.IsAbstract) return null;
                if (type == typeof(GameObject) || type == typeof(Object)) return FieldHolder(name, depth);
                if (typeof(Component).IsAssignableFrom(type))
                {
                    GameObject holder = FieldHolder(name, depth);
                    return holder.GetComponent(type);
                }
                Object o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }
            if (type.IsClass && !type.IsAbstract && type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(Type.EmptyTypes) != null && type.Assembly != typeof(object).Assembly)
                return Activator.CreateInstance(type);
            if (type.IsClass && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract)
                return Activator.CreateInstance(type);
            return null;
        }

        internal static void RemapReferences(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.Name == "gameObjectRef") continue;
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is UnityEngine.Events.UnityEventBase ev) f.SetValue(c, ev.CloneFor(map));
                    else if (v is IList list && typeof(Object).IsAssignableFrom(f.FieldType.IsArray ? f.FieldType.GetElementType() : (f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : typeof(object))))
                    {
                        IList copy = f.FieldType.IsArray ? (IList)((Array)list).Clone() : (IList)Activator.CreateInstance(f.FieldType, list);
                        for (int i = 0; i < copy.Count; i++)
                            if (copy[i] is Object e && map.TryGetValue(e, out Object m2)) copy[i] = m2;
                        f.SetValue(c, copy);
                    }
                }
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.isAsset) return;
            behaviours.Add(mb);
            if (building != null || !c.gameObject.activeInHierarchy) return;
            Awaken(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (!mb.destroyed && mb.enabled && !mb.enabledCalled && mb.gameObject.activeInHierarchy) { mb.enabledCalled = true; Call(mb, "OnEnable"); }
        }

        internal static void Instantiated(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                behaviours.Add(mb);
                if (building == null && mb.gameObject.activeInHierarchy) Awaken(mb);   // a scene's copies wake with the scene
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (MonoBehaviour mb in SubtreeBehaviours(go))
            {
                if (mb.destroyed) continue;
                if (nowActive)
                {
                    if (mb.gameObject.activeInHierarchy) Awaken(mb);
                }
                else if (!mb.gameObject.activeInHierarchy)
                {
                    if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb, bool value)
        {
            if (value) Awaken(mb);
            else if (mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
        }

        static List<MonoBehaviour> SubtreeBehaviours(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            Collect(go, list);
            return list;
        }
        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform t in go.transform.children.ToArray()) Collect(t.gameObject, list);
        }

        internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        internal static void DestroyNow(Object obj) { DestroyNow(obj, true); }
        static void DestroyNow(Object obj, bool callMessages)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (MonoBehaviour mb in SubtreeBehaviours(go))
                {
                    if (callMessages && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                    if (callMessages && mb.awoken) Call(mb, "OnDestroy");
                    mb.destroyed = true;
                    behaviours.Remove(mb);
                }
                MarkDestroyed(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (callMessages && mb.enabledCalled) { mb.enabledCalled = false; Call(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                    if (callMessages && mb.awoken) Call(mb, "OnDestroy");
                    behaviours.Remove(mb);
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
            foreach (Transform t in go.transform.children) MarkDestroyed(t.gameObject);
        }

        // ---- scenes ----

        static Scene NewScene(string name) { return new Scene(name, ++sceneHandles); }

        internal static AsyncOperation LoadScene(string name, LoadSceneMode mode, bool async)
        {
            if (name == null || !sceneTable.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it is not in the scene table");
                return null;
            }
            // The async flag is ignored. A synchronous load and an asynchronous one both build the
            // whole scene at the start of the next frame. Unity's asynchronous load instead
            // spreads the loading over several frames.
            AsyncOperation op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                if (!op.allowSceneActivation) { op.progressValue = 0.9f; AtNextFrame(step); return; }
                BuildScene(name, mode);
                op.Complete();
            };
            AtNextFrame(step);
            return op;
        }

        static void BuildScene(string name, LoadSceneMode mode)
        {
            Scene scene = NewScene(name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parent == null && go.scene != DontDestroyScene) DestroyNow(go);
                loadedScenes.Clear();
            }
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single) activeScene = scene;
            Scene before = loadingScene;
            loadingScene = scene;
            List<GameObject> made = new List<GameObject>();
            building = made;
            try
            {
                Guard(sceneTable[name]);
            }
            finally { building = null; loadingScene = before; DropReplacedPlaceholders(0); }
            foreach (GameObject go in made)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Awaken(mb);
            SceneManager.RaiseSceneLoaded(scene, mode);
        }

        internal static void UnloadScene(Scene scene)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && go.scene == scene) DestroyNow(go);
            loadedScenes.Remove(scene);
            if (activeScene == scene && loadedScenes.Count > 0) activeScene = loadedScenes[0];
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Debug, Time, Application, Screen, PlayerPrefs, Resources,
// the asset types, the attributes and Input. Time is simulated; PlayerPrefs live in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { UnityHost.Log(message == null ? "Null" : message.ToString()); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        /// <summary>
        /// Warnings and errors go out here as plain Log messages with no severity, unlike Unity,
        /// which logs them as warning and error entries.
        /// </summary>
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }
    }

    public static class Time
    {
        static float now, realNow;
        static int frames;
        public static float time { get { return now; } }
        public static float unscaledTime { get { return realNow; } }
        /// <summary>
        /// Moves only with the host's Advance steps, not with the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return realNow; } }
        public static float deltaTime { get; private set; }
        public static int frameCount { get { return frames; } }
        public static float timeScale { get; set; } = 1f;
        internal static void Advance(float step)
        {
            frames++;
            deltaTime = step * timeScale;
            now += deltaTime;
            realNow += step;
        }
        internal static void Restart() { now = realNow = 0f; frames = 0; deltaTime = 0f; timeScale = 1f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, PSP2 = 26 }
    public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

    public static class Application
    {
        static string dataFolder = Path.Combine(Path.GetTempPath(), "nbpt-data");
        public static string persistentDataPath { get { return dataFolder; } internal set { dataFolder = value; } }
        /// <summary>
        /// Lies under persistentDataPath here; Unity points it at the game's own data folder.
        /// </summary>
        public static string dataPath { get { return Path.Combine(dataFolder, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataFolder, "StreamingAssets"); } }
        /// <summary>
        /// Fixed values here, whatever the machine; Unity reports the real platform and language.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>The URLs the game asked to open (no browser here).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// The fullscreen flag is ignored; only width and height are stored.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
        public static int asyncUploadTimeSlice { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "NBPT stand-in host"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            Dictionary<string, KeyValuePair<string, string>> stored = JsonConvert.DeserializeObject<Dictionary<string, KeyValuePair<string, string>>>(File.ReadAllText(FilePath));
            foreach (KeyValuePair<string, KeyValuePair<string, string>> p in stored)
                values[p.Key] = p.Value.Key == "int" ? int.Parse(p.Value.Value) : p.Value.Value;
        }

        public static void Save()
        {
            Dictionary<string, KeyValuePair<string, string>> stored = new Dictionary<string, KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, object> p in values)
                stored[p.Key] = new KeyValuePair<string, string>(p.Value is int ? "int" : "string", Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture));
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored, Formatting.Indented));
        }

        // Unity writes PlayerPrefs to disk on its own as well (on quit); the stand-in writes each change.
        static void Set(string key, object value) { values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key) { return GetString(key, string.Empty); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (values.Remove(key)) Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    // ---- assets ----

    public class TextAsset : Object
    {
        byte[] data;
        public TextAsset() { data = new byte[0]; }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        internal byte[] encoded;
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            // Keeps the bytes undecoded and reads only a PNG's width and height, so other formats
            // leave the size as it was; Unity decodes PNG and JPG and resizes the texture to the
            // image.
            encoded = data;
            // PNG: the size stands in the IHDR chunk
            if (data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
        /// <summary>
        /// Both do nothing here; Unity uploads pixel changes to the GPU and copies screen pixels
        /// into the texture.
        /// </summary>
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Gives back the bytes last loaded, or a white PNG of the texture's size, rather than an
        /// encoding of the current pixels as Unity does.
        /// </summary>
        public byte[] EncodeToPNG() { return encoded ?? BlankPng(width, height); }

        internal static byte[] BlankPng(int w, int h)
        {
            // a valid PNG of the right size with no pixel data worth keeping: an all-white image
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] sig = { 137, 80, 78, 71, 13, 10, 26, 10 };
                ms.Write(sig, 0, sig.Length);
                byte[] ihdr = new byte[13];
                WriteInt(ihdr, 0, w); WriteInt(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2;
                Chunk(ms, "IHDR", ihdr);
                byte[] raw = new byte[(w * 3 + 1) * h];
                for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (w * 3 + 1) == 0 ? 0 : 255);
                using (MemoryStream z = new MemoryStream())
                {
                    using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
                    Chunk(ms, "IDAT", z.ToArray());
                }
                Chunk(ms, "IEND", new byte[0]);
                return ms.ToArray();
            }
        }
        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; WriteInt(len, 0, data.Length); s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0); data.CopyTo(body, 4);
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            byte[] c = new byte[4]; WriteInt(c, 0, (int)~crc); s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { } // a scene's blank placeholder
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        /// <summary>
        /// Always reports success and allocates nothing.
        /// </summary>
        public bool Create() { return true; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : string.Empty };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material() { }
        /// <summary>
        /// Copies only color and name, not values set by SetFloat or SetTexture, unlike Unity,
        /// which copies all properties of the source.
        /// </summary>
        public Material(Material source) { if (source != null) { color = source.color; name = source.name; } }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { return properties.TryGetValue(property, out object v) && v is float f ? f : 0f; }
        public void SetTexture(string property, Texture value) { properties[property] = value; }
        public Texture GetTexture(string property) { return properties.TryGetValue(property, out object v) ? v as Texture : null; }
    }

    public class Font : Object { }
    public class Mesh : Object { }
    public class ScriptableObject : Object { }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;
        public Object asset { get { return loaded; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".tsv", ".html", ".htm", ".yaml", ".md" };

        /// <summary>The folder holding the shipped Resources/ files.</summary>
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>What an untyped Load(path) of an asset that doesn't ship is, where it isn't a GameObject
        /// (the host names these, e.g. "NewAudioMixer" -> UnityEngine.Audio.AudioMixer).</summary>
        public static readonly Dictionary<string, Type> AssetTypes = new Dictionary<string, Type>();

        internal static void ClearCache() { cache.Clear(); }

        static string TextFile(string path)
        {
            foreach (string ext in textExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            string file = TextFile(path);
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                if (file == null) return null;
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            if (file != null) return null;
            // A path with no shipped asset still gets a placeholder (a GameObject unless
            // AssetTypes names another type), where Unity's Load returns null for a missing asset.
            if (type == typeof(Object)) type = AssetTypes.TryGetValue(path, out Type named) ? named : typeof(GameObject);
            string key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object made = AssetPlaceholder(type, path);
            cache[key] = made;
            return made;
        }

        internal static Object AssetPlaceholder(Type type, string path)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                GameObject prefab = UnityHost.AssetPlaceholder(name);
                UnityHost.BuildPrefab(path, prefab);
                return prefab;
            }
            if (typeof(Component).IsAssignableFrom(type)) return UnityHost.AssetPlaceholder(name).GetComponent(type);
            if (type.IsAbstract) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            string dir = Path.Combine(Root, path);
            // Only TextAsset is loaded here; any other type gives an empty array.
            if (Directory.Exists(dir) && typeof(T) == typeof(TextAsset))
            {
                string[] files = Directory.GetFiles(dir);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                    if (Array.IndexOf(textExtensions, Path.GetExtension(f)) >= 0)
                        list.Add((T)(Object)new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) });
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest req = new ResourceRequest();
            UnityHost.AtNextFrame(() => { req.loaded = Load(path, type); req.Complete(); });
            return req;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            // Unloads no asset here, unlike Unity; the returned operation is only completed.
            UnityHost.AtNextFrame(op.Complete);
            return op;
        }
    }

    // ---- attributes ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1 }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute() { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
    }
}

// Stand-in for Unity's AssetBundles (AssetBundle, AssetBundleCreateRequest, AssetBundleRequest).
// In this stand-in a bundle file is a zip archive (System.IO.Compression) of the data files it carries.
// LoadAsset of a TextAsset whose entry exists (by name, with or without extension, any folder, any case) gives its
// real text, else null; anything else (art: Sprite, Texture2D, GameObject, AudioClip, SpriteAtlas ...) is a blank
// placeholder named after the asset (Resources.AssetPlaceholder), the same object for the same name and type.
// A file that isn't a zip gives placeholders for art and null for text; a missing file gives no bundle (null).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        bool unloaded;

        public AssetBundle() { }

        static AssetBundle FromBytes(byte[] data, string name)
        {
            AssetBundle bundle = new AssetBundle { name = name };
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (Stream s = e.Open()) s.CopyTo(ms);
                            byte[] bytes = ms.ToArray();
                            bundle.entries[e.FullName] = bytes;
                            bundle.entries.TryAdd(e.Name, bytes);
                            bundle.entries.TryAdd(Path.GetFileNameWithoutExtension(e.Name), bytes);
                        }
                    }
            }
            catch (InvalidDataException) { }   // not a zip: a bundle of art only
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return Later(LoadFromFile(path)); }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            if (binary == null || binary.Length == 0) { Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'."); return Later(null); }
            return Later(FromBytes(binary, string.Empty));
        }

        static AssetBundleCreateRequest Later(AssetBundle bundle)
        {
            AssetBundleCreateRequest req = new AssetBundleCreateRequest { bundle = bundle };
            UnityHost.AtNextFrame(req.Complete);
            return req;
        }

        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public Object LoadAsset(string name, Type type)
        {
            if (unloaded || string.IsNullOrEmpty(name)) return null;
            entries.TryGetValue(name, out byte[] bytes);
            if (bytes == null) entries.TryGetValue(Path.GetFileName(name), out bytes);
            if (bytes == null) entries.TryGetValue(Path.GetFileNameWithoutExtension(name), out bytes);
            if (type == typeof(TextAsset) || (type == typeof(Object) && bytes != null))
                return bytes == null ? null : new TextAsset(bytes) { name = Path.GetFileNameWithoutExtension(name) };
            if (type == typeof(Object)) type = typeof(GameObject);
            string key = type.FullName + ":" + name.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out Object asset) || !asset) loaded[key] = asset = Resources.AssetPlaceholder(type, Path.GetFileNameWithoutExtension(name));
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest req = new AssetBundleRequest { loadedAsset = LoadAsset(name, type) };
            UnityHost.AtNextFrame(req.Complete);
            return req;
        }

        /// <summary>Frees the bundle; with true the objects loaded from it are destroyed as well.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            if (unloadAllLoadedObjects) foreach (Object o in loaded.Values) if (o) DestroyImmediate(o);
            loaded.Clear();
            entries.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle { get { return bundle; } }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object loadedAsset;
        public Object asset { get { return loadedAsset; } }
    }
}

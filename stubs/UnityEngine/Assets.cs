// Stand-in for Unity's assets: one file per asset, its kind by extension (.prefab a GameObject,
// .png/.jpg a blank Texture2D or Sprite, .mat a Material, .wav/.ogg an AudioClip, .anim an
// AnimationClip, anything else a TextAsset). Resources reads them from Application.dataPath +
// "/Resources/"; an AssetBundle is a zip archive of such files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true).ReadToEnd(); } }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class Material : Object
    {
        /// <summary>
        /// This always reports success. Unity's SetPass returns false when the pass cannot be used,
        /// and then nothing should be drawn.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class AudioClip : Object { }

    public class AnimationClip : Object { }

    /// <summary>A bundle's manifest: one line per bundle, "bundle: dependency dependency".</summary>
    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> m_Deps = new Dictionary<string, string[]>();

        internal AssetBundleManifest(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) { continue; }
                m_Deps[line.Substring(0, colon).Trim().ToLower()] =
                    line.Substring(colon + 1).Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// This gives only the names listed on the bundle's own line. Unity's GetAllDependencies
        /// also includes dependencies of dependencies, while its GetDirectDependencies gives only
        /// the direct ones.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            string[] deps;
            return m_Deps.TryGetValue(assetBundleName.ToLower(), out deps) ? deps : new string[0];
        }
    }

    internal static class AssetLoader
    {
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        /// <summary>Makes the asset of a file's bytes, or null when its kind is not the asked type.</summary>
        internal static Object Load(string fileName, byte[] bytes, Type type)
        {
            if (null == type) { type = typeof(Object); }
            string ext = Path.GetExtension(fileName).ToLower();
            Object asset;
            if (type == typeof(AssetBundleManifest)) { asset = new AssetBundleManifest(Encoding.UTF8.GetString(bytes)); }
            else if (ext == ".prefab") { asset = ParsePrefab(Path.GetFileNameWithoutExtension(fileName), Encoding.UTF8.GetString(bytes)); }
            else if (ext == ".png" || ext == ".jpg")
            {
                asset = type == typeof(Sprite) ? (Object)new Sprite { texture = new Texture2D() } : new Texture2D();
            }
            else if (ext == ".mat") { asset = new Material(); }
            else if (ext == ".wav" || ext == ".ogg") { asset = new AudioClip(); }
            else if (ext == ".anim") { asset = new AnimationClip(); }
            else { asset = new TextAsset(bytes); }
            if (!type.IsInstanceOfType(asset)) { return null; }
            asset.name = Path.GetFileNameWithoutExtension(fileName);
            return asset;
        }

        /// <summary>One line per object: "path: Component, Component", "." for the root.</summary>
        private static GameObject ParsePrefab(string name, string text)
        {
            GameObject root = new GameObject(name, false);
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) { continue; }
                int colon = line.IndexOf(':');
                string path = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                GameObject go = root;
                if (path != ".")
                {
                    foreach (string part in path.Split('/'))
                    {
                        Transform t = go.transform.Find(part);
                        if (null == t)
                        {
                            t = new GameObject(part, false).transform;
                            t.SetParent(go.transform, false);
                        }
                        go = t.gameObject;
                    }
                }
                if (colon < 0) { continue; }
                foreach (string comp in line.Substring(colon + 1).Split(','))
                {
                    if (comp.Trim().Length == 0) { continue; }
                    Type type = FindType(comp.Trim());
                    if (null == type) { Debug.LogError("Prefab " + name + ": no component " + comp.Trim()); }
                    else { go.AddComponent(type); }
                }
            }
            return root;
        }

        private static Type FindType(string name)
        {
            Type type;
            if (s_Types.TryGetValue(name, out type)) { return type; }
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => null != t).ToArray(); }
                type = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (null != type) { break; }
            }
            s_Types[name] = type;
            return type;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        private static string Root { get { return Application.dataPath + "/Resources/"; } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string full = Root + path;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) { return null; }
            string file = Path.GetFileName(full);
            // A path that names the file with its extension is found as well. Unity's Resources
            // paths leave the extension off.
            foreach (string f in Directory.GetFiles(dir, file + ".*").Concat(File.Exists(full) ? new[] { full } : new string[0]))
            {
                if (Path.GetFileNameWithoutExtension(f) != file && f != full) { continue; }
                Object asset = LoadFile(f, systemTypeInstance);
                if (null != asset) { return asset; }
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string dir = Root + path;
            if (!Directory.Exists(dir))
            {
                Object one = Load(path, systemTypeInstance);
                return null == one ? new Object[0] : new[] { one };
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, systemTypeInstance)).Where(a => null != a).ToArray();
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded during this call, so the request is finished as soon as it is
            // returned. Unity's LoadAsync does the loading over later frames.
            return new ResourceRequest { asset = Load(path, type) };
        }

        private static Object LoadFile(string file, Type type)
        {
            // The cache key includes the asked type. Loading one file as Object and then as
            // TextAsset therefore yields two separate instances, whereas Unity hands back the same
            // loaded asset.
            string key = file + "|" + type;
            Object asset;
            if (!s_Cache.TryGetValue(key, out asset) || !asset)
            {
                asset = AssetLoader.Load(file, File.ReadAllBytes(file), type);
                s_Cache[key] = asset;
            }
            return asset;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        private readonly List<KeyValuePair<string, byte[]>> m_Entries = new List<KeyValuePair<string, byte[]>>();
        private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        /// <summary>The bytes as a bundle, or null when they are not a zip archive.</summary>
        internal static AssetBundle FromBytes(byte[] data, string name)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                bundle.name = name;
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) { continue; }
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = e.Open()) { s.CopyTo(ms); }
                        bundle.m_Entries.Add(new KeyValuePair<string, byte[]>(e.FullName, ms.ToArray()));
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// <summary>Loaded bundles stay alive, as the engine keeps them, whoever references them.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { return null; }
            AssetBundle bundle = FromBytes(File.ReadAllBytes(path), Path.GetFileName(path));
            // Loading the same file twice here gives a second bundle. While the first is still
            // loaded, Unity refuses this with an error and returns null.
            if (null != bundle) { s_Loaded.Add(bundle); }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // This completes at once, like LoadAsync above, rather than over later frames as in
            // Unity.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public string[] GetAllAssetNames() { return m_Entries.Select(e => e.Key.ToLower()).ToArray(); }

        /// <summary>By entry name, or by bare file name with or without extension.</summary>
        public Object LoadAsset(string name, Type type)
        {
            name = name.ToLower();
            foreach (KeyValuePair<string, byte[]> e in m_Entries)
            {
                string entry = e.Key.ToLower();
                if (entry == name || Path.GetFileName(entry) == name || Path.GetFileNameWithoutExtension(entry) == name)
                {
                    Object asset = Load(e, type);
                    if (null != asset) { return asset; }
                }
            }
            return null;
        }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return m_Entries.Select(e => Load(e, type)).Where(a => null != a).ToArray(); }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest { asset = LoadAsset<T>(name) };
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            Object[] all = LoadAllAssets();
            return new AssetBundleRequest { allAssets = all, asset = all.FirstOrDefault() };
        }

        /// <summary>The bundle is gone (null) from then on; assets loaded from it stay.</summary>
        public void Unload(bool unloadAllLoadedObjects) { s_Loaded.Remove(this); m_Destroyed = true; }

        private Object Load(KeyValuePair<string, byte[]> entry, Type type)
        {
            string key = entry.Key + "|" + type;
            Object asset;
            if (!m_Loaded.TryGetValue(key, out asset))
            {
                asset = AssetLoader.Load(entry.Key, entry.Value, type);
                m_Loaded[key] = asset;
            }
            return asset;
        }
    }
}

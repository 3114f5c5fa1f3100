// Stand-in for UnityEngine.Resources, ResourceRequest, TextAsset: assets from the Resources folder beside the program. A .txt/.json/.bytes/.csv/.xml file loads as a TextAsset; a ScriptableObject is filled from <path>.json by JsonUtility.FromAssetJsonOverwrite (untyped loads read its class from "m_Script"); a missing prefab is a blank GameObject named after the file, kept across scene loads under an inactive holder (as an asset, in no scene); missing art (Sprite, Texture, AudioClip, Material ...) is a blank instance; an untyped load with no file gives the blank prefab, or a blank Material when a <path>.mat file marks one; anything else missing is null. Async loads complete at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static readonly Dictionary<(string, Type), Asset> kinds = new Dictionary<(string, Type), Asset>();
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // What a path holds for a requested type: the asset's class and how to make it. One instance per path and class.
        sealed class Asset
        {
            public Type Type;
            public Func<Object> Create;

            public Asset(Type type, Func<Object> create)
            {
                Type = type;
                Create = create;
            }
        }

        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) throw new ArgumentNullException(nameof(systemTypeInstance));
            string key = path.Replace('\\', '/').Trim('/').ToLowerInvariant();
            if (!kinds.TryGetValue((key, systemTypeInstance), out Asset asset))
                kinds[(key, systemTypeInstance)] = asset = Find(path, systemTypeInstance);
            if (asset == null) return null;
            if (!loaded.TryGetValue((key, asset.Type), out Object instance) || instance == null)
                loaded[(key, asset.Type)] = instance = asset.Create();
            return instance;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest(Load(path, type));
            request.Finish();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
            Object.FindObjectsOfType<T>(true)
                .Concat(loaded.Values.OfType<T>().Where(a => a != null))
                .Distinct().ToArray();

        static Asset Find(string path, Type type)
        {
            string[] parts = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string name = parts[parts.Length - 1];
            string[] files = Files(parts);
            string textFile = files.FirstOrDefault(f => TextExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            string jsonFile = files.FirstOrDefault(f => Path.GetExtension(f).ToLowerInvariant() == ".json");
            Asset text = textFile == null ? null : new Asset(typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(textFile)) { name = name });

            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (jsonFile == null) return null;
                // The asset's own class ("m_Script") when it is the requested one or a subclass of it, as a field of a base class type may hold.
                Type script = ScriptType(jsonFile);
                Type concrete = script != null && type.IsAssignableFrom(script) ? script : type.IsAbstract || type == typeof(ScriptableObject) ? script : type;
                return concrete == null || !type.IsAssignableFrom(concrete) ? null
                    : new Asset(concrete, () => LoadScriptableObject(concrete, File.ReadAllText(jsonFile), name));
            }
            if (type == typeof(Object))
            {
                Type script = jsonFile == null ? null : ScriptType(jsonFile);
                if (script != null) return new Asset(script, () => LoadScriptableObject(script, File.ReadAllText(jsonFile), name));
                if (text != null) return text;
                if (files.Any(f => Path.GetExtension(f).ToLowerInvariant() == ".mat")) return new Asset(typeof(Material), () => Blank(typeof(Material), name));
                return new Asset(typeof(GameObject), () => BlankPrefab(name));
            }
            if (type.IsAssignableFrom(typeof(TextAsset))) return text;
            if (type == typeof(GameObject)) return new Asset(typeof(GameObject), () => BlankPrefab(name));
            if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type))
                return new Asset(type, () => Blank(type, name));
            return null;
        }

        // The files named <last part>.* in the folder the other parts name; names match ignoring case, exact case first.
        static string[] Files(string[] parts)
        {
            string dir = Root;
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i], Path.GetFileName);
            if (dir == null || !Directory.Exists(dir)) return new string[0];
            string name = parts[parts.Length - 1];
            return Directory.GetFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1)
                .ToArray();
        }

        static string Match(string[] candidates, string name, Func<string, string> nameOf) =>
            candidates.FirstOrDefault(c => nameOf(c) == name)
            ?? candidates.FirstOrDefault(c => string.Equals(nameOf(c), name, StringComparison.OrdinalIgnoreCase));

        // The ScriptableObject class named by the asset's "m_Script" field (full type name), if any.
        static Type ScriptType(string jsonFile)
        {
            string json = File.ReadAllText(jsonFile);
            if (!json.Contains("m_Script")) return null;
            string typeName;
            try { typeName = (string)JObject.Parse(json)["m_Script"]; }
            catch (Exception) { return null; }
            Type t = string.IsNullOrEmpty(typeName) ? null : JsonUtility.FindType(typeName);
            return t != null && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        static ScriptableObject LoadScriptableObject(Type type, string json, string name) =>
            JsonUtility.LoadScriptableObject(type, name, so => JsonUtility.FromAssetJsonOverwrite(json, so));

        static GameObject BlankPrefab(string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(PrefabRoot, false);
            return go;
        }

        // Prefab assets are in no scene: they sit under an inactive holder kept across loads, so their components wake only in copies made by Instantiate.
        static GameObject prefabRoot;

        static Transform PrefabRoot
        {
            get
            {
                if (prefabRoot == null)
                {
                    prefabRoot = new GameObject("Prefabs");
                    prefabRoot.SetActive(false);
                    Object.DontDestroyOnLoad(prefabRoot);
                }
                return prefabRoot.transform;
            }
        }

        // A blank engine object: its parameterless constructor, else the shortest one given default arguments.
        static Object Blank(Type type, string name)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) return null;
            object[] args = ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            var blank = (Object)ctor.Invoke(args);
            blank.name = name;
            return blank;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) { this.asset = asset; }

        public Object asset { get; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        string decoded;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text ?? "");
            decoded = text ?? "";
        }

        internal TextAsset(byte[] bytes) { data = bytes; }

        public string text
        {
            get
            {
                if (decoded == null)
                    using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
                        decoded = reader.ReadToEnd();
                return decoded;
            }
        }

        public byte[] bytes => (byte[])data.Clone();

        public override string ToString() => text;
    }
}

// Stand-in for UnityEngine Material, MaterialPropertyBlock, Shader: keep properties by name id; no GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly HashSet<string> _keywords = new HashSet<string>();
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name ?? "", out int id))
                {
                    id = _ids.Count + 1;
                    _ids[name ?? ""] = id;
                }
                return id;
            }
        }

        // Every shader name finds a shader (no shader assets here).
        public static Shader Find(string name)
        {
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name ?? "", out var shader))
                {
                    shader = new Shader { name = name };
                    _shaders[name ?? ""] = shader;
                }
                return shader;
            }
        }

        public static void EnableKeyword(string keyword) { lock (_keywords) _keywords.Add(keyword); }

        public static void DisableKeyword(string keyword) { lock (_keywords) _keywords.Remove(keyword); }
    }

    public class Material : Object
    {
        // Not readonly, so Instantiate copies them.
        private Dictionary<int, object> _values = new Dictionary<int, object>();
        private Dictionary<int, Vector2> _offsets = new Dictionary<int, Vector2>();
        internal Renderer _owner;
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        private Material() : this((Shader)null) { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            _values = new Dictionary<int, object>(source._values);
            _offsets = new Dictionary<int, Vector2>(source._offsets);
        }

        public Shader shader { get; set; }

        private T Get<T>(int id, T fallback) => _values.TryGetValue(id, out var v) && v is T t ? t : fallback;

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        /// <summary>
        /// Unlike Unity, where HasProperty asks whether the material's shader declares the
        /// property, here it is true only once a value or texture offset has been set for that ID,
        /// so a freshly made material has no properties.
        /// </summary>
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => _values.ContainsKey(nameID) || _offsets.ContainsKey(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _values[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(nameID, 0f);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => _values[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(nameID, new Color(0f, 0f, 0f, 0f));

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => _values[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => _values[nameID] = value;
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => _offsets[nameID] = value;
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => _offsets.TryGetValue(nameID, out var v) ? v : new Vector2(0f, 0f);
    }

    // Kept only as a value the game creates; renderers take no property blocks here.
    public sealed class MaterialPropertyBlock
    {
    }
}

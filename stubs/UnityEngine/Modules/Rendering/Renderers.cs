// Stand-in for UnityEngine Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer, ParticleSystemRenderer, MeshFilter: keep what is set; draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0) _materials = new Material[1];
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // As in Unity, reading material(s) gives this renderer its own copy of each shared material.
        private Material Own(Material shared)
        {
            if (shared == null || shared._owner == this) return shared;
            return new Material(shared) { _owner = this, name = shared.name + " (Instance)" };
        }

        public Material material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new Material((Shader)null) { _owner = this };
                sharedMaterial = Own(sharedMaterial);
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++) _materials[i] = Own(_materials[i]);
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        // World bounds: a unit box at the transform, scaled by it.
        public virtual Bounds bounds
        {
            get
            {
                var t = transform;
                return new Bounds(t.position, t.lossyScale);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                    return Mesh.TransformBounds(filter.sharedMesh.bounds, transform);
                return base.bounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    /// <summary>
    /// bounds is the inherited unit box scaled by the transform and takes no account of the sprite,
    /// unlike Unity, where it follows the sprite's size.
    /// </summary>
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) return;
            int n = Mathf.Min(positions.Length, _positions.Length);
            System.Array.Copy(positions, _positions, n);
        }
    }

    public sealed class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;
        /// <summary>
        /// This does nothing because the stub keeps no trail points; Unity removes the trail's
        /// points.
        /// </summary>
        public void Clear() { }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Vector3 flip { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh sharedMesh
        {
            get => _mesh;
            set => _mesh = value;
        }

        public Mesh mesh
        {
            get
            {
                // Unlike Unity, which gives the filter its own copy of the shared mesh when mesh
                // is read, this returns the shared mesh itself and only creates a new one when
                // none is set.
                if (_mesh == null) _mesh = new Mesh();
                return _mesh;
            }
            set => _mesh = value;
        }
    }
}

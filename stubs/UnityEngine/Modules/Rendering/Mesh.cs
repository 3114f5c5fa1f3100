// Stand-in for UnityEngine Mesh and CombineInstance: vertex and triangle arrays kept and combined for real; nothing is uploaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private int[] _triangles = new int[0];

        public Mesh()
        {
            name = "";
        }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set
            {
                _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                UpdateBounds();
            }
        }

        public int[] triangles
        {
            get => (int[])_triangles.Clone();
            set
            {
                if (value == null) { _triangles = new int[0]; return; }
                foreach (int index in value)
                    if (index < 0 || index >= _vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                _triangles = (int[])value.Clone();
            }
        }

        /// <summary>
        /// Unlike Unity, this bounds has no public setter and is not recalculated when triangles
        /// are assigned. It is rebuilt from every vertex when vertices are set or meshes are
        /// combined, and Clear resets it to default.
        /// </summary>
        public Bounds bounds { get; private set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _triangles = new int[0];
            bounds = default;
        }

        private void UpdateBounds()
        {
            if (_vertices.Length == 0) { bounds = default; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        // Area-weighted vertex normals from the triangles.
        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 face = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }

        /// <summary>
        /// mergeSubMeshes is ignored: all triangles always go into one list, whereas Unity makes
        /// one submesh per combine entry when it is false.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var tris = new List<int>();
            foreach (var item in combine)
            {
                var source = item.mesh;
                if (source == null) continue;
                int offset = verts.Count;
                bool hasNormals = source._normals.Length == source._vertices.Length;
                for (int i = 0; i < source._vertices.Length; i++)
                {
                    verts.Add(useMatrices ? item.transform.MultiplyPoint3x4(source._vertices[i]) : source._vertices[i]);
                    Vector3 normal = hasNormals ? source._normals[i] : Vector3.zero;
                    norms.Add(useMatrices ? item.transform.MultiplyVector(normal).normalized : normal);
                }
                foreach (int t in source._triangles) tris.Add(t + offset);
            }
            _vertices = verts.ToArray();
            _normals = norms.ToArray();
            _triangles = tris.ToArray();
            UpdateBounds();
        }

        // World axis-aligned bounds of local bounds placed by a transform.
        internal static Bounds TransformBounds(Bounds local, Transform t)
        {
            Vector3 c = local.center, e = local.extents;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            Matrix4x4 m = t.localToWorldMatrix;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(
                    c.x + ((i & 1) == 0 ? -e.x : e.x),
                    c.y + ((i & 2) == 0 ? -e.y : e.y),
                    c.z + ((i & 4) == 0 ? -e.z : e.z));
                Vector3 w = m.MultiplyPoint3x4(corner);
                if (i == 0) { min = w; max = w; }
                else
                {
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            return b;
        }
    }
}

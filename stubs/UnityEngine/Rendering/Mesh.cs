// Part of the Unity engine stand-in: Mesh, the geometry data (vertices, normals, triangles, bone
// weights...): kept and combined as Unity does; never drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Vector2[] _uv = new Vector2[0];
        private Color[] _colors = new Color[0];
        private int[] _triangles = new int[0];
        private BoneWeight[] _boneWeights = new BoneWeight[0];
        private Matrix4x4[] _bindposes = new Matrix4x4[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])_normals.Clone(); }
            set { _normals = (Vector3[])value.Clone(); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])_tangents.Clone(); }
            set { _tangents = (Vector4[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])_colors.Clone(); }
            set { _colors = (Color[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = (int[])value.Clone(); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])_boneWeights.Clone(); }
            set { _boneWeights = (BoneWeight[])value.Clone(); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])_bindposes.Clone(); }
            set { _bindposes = (Matrix4x4[])value.Clone(); }
        }

        public int vertexCount
        {
            get { return _vertices.Length; }
        }

        public Bounds bounds { get; set; }

        public void GetVertices(List<Vector3> vertices)
        {
            vertices.Clear();
            vertices.AddRange(_vertices);
        }

        public void GetNormals(List<Vector3> normals)
        {
            normals.Clear();
            normals.AddRange(_normals);
        }

        public void GetTangents(List<Vector4> tangents)
        {
            tangents.Clear();
            tangents.AddRange(_tangents);
        }

        public void GetBindposes(List<Matrix4x4> bindposes)
        {
            bindposes.Clear();
            bindposes.AddRange(_bindposes);
        }

        public void GetBoneWeights(List<BoneWeight> weights)
        {
            weights.Clear();
            weights.AddRange(_boneWeights);
        }

        /// <summary>
        /// Bone weights and bind poses are kept here, whereas Unity's Clear removes all vertex
        /// data, bone weights included.
        /// </summary>
        public void Clear()
        {
            _vertices = new Vector3[0];
            _normals = new Vector3[0];
            _tangents = new Vector4[0];
            _uv = new Vector2[0];
            _colors = new Color[0];
            _triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>Each vertex gets the normalised sum of the normals of the triangles it is in.</summary>
        public void RecalculateNormals()
        {
            Vector3[] result = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 n = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                result[a] += n;
                result[b] += n;
                result[c] += n;
            }
            _normals = result.Select(n => n.normalized).ToArray();
        }

        /// <summary>Appends the meshes, moved by their matrices (as one sub-mesh when mergeSubMeshes).</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes is never read, since this stub has no sub-meshes: every input's
            // triangles land in one list.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector3> normals = new List<Vector3>();
            List<Vector4> tangents = new List<Vector4>();
            List<Vector2> uv = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            foreach (CombineInstance instance in combine)
            {
                Mesh mesh = instance.mesh;
                if (mesh == null)
                {
                    continue;
                }
                Matrix4x4 m = useMatrices ? instance.transform : Matrix4x4.identity;
                int offset = vertices.Count;
                vertices.AddRange(mesh._vertices.Select(v => m.MultiplyPoint3x4(v)));
                normals.AddRange(mesh._normals.Select(n => m.MultiplyVector(n).normalized));
                // Tangents are copied without the matrix here, whereas Unity transforms them with
                // the mesh as it does the normals.
                tangents.AddRange(mesh._tangents);
                uv.AddRange(mesh._uv);
                colors.AddRange(mesh._colors);
                triangles.AddRange(mesh._triangles.Select(t => t + offset));
            }
            _vertices = vertices.ToArray();
            _normals = normals.ToArray();
            _tangents = tangents.ToArray();
            _uv = uv.ToArray();
            _colors = colors.ToArray();
            _triangles = triangles.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        public Matrix4x4 transform { get; set; }
    }

    /// <summary>
    /// Unity's BoneWeight also carries the four weights, weight0 to weight3; this stub holds only
    /// the bone indices.
    /// </summary>
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }

        public int boneIndex1 { get; set; }

        public int boneIndex2 { get; set; }

        public int boneIndex3 { get; set; }
    }
}

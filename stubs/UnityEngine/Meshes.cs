/*
 * Stand-in for the Unity engine: meshes, mesh filters and renderers, materials and shaders. There
 * is no screen, so nothing is drawn; the meshes carry the geometry that colliders and the
 * project's scripts read.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        Vector3[] norms = new Vector3[0];
        Vector4[] tans = new Vector4[0];
        Vector2[] uv0 = new Vector2[0], uv1 = new Vector2[0];
        Color[] cols = new Color[0];
        internal int[] tris = new int[0];
        readonly Dictionary<int, List<Vector4>> extraUVs = new Dictionary<int, List<Vector4>>();

        public Bounds bounds { get; private set; }

        // As in Unity, each channel is handed out and taken in as a copy.
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])norms.Clone(); set => norms = (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])tans.Clone(); set => tans = (Vector4[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uv0.Clone(); set => uv0 = (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])uv1.Clone(); set => uv1 = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])cols.Clone(); set => cols = (Color[])value.Clone(); }
        /// <summary>
        /// Indices are taken without a range check here, unlike Unity, which reports an error and
        /// rejects triangles that point past the vertex array.
        /// </summary>
        public int[] triangles { get => (int[])tris.Clone(); set => tris = (int[])value.Clone(); }
        public int vertexCount => verts.Length;

        public void GetUVs(int channel, List<Vector4> uvs)
        {
            uvs.Clear();
            // Channels here are kept apart from uv and uv2, so GetUVs(0) never returns what uv
            // holds; in Unity channels 0 and 1 are the same data as uv and uv2.
            if (extraUVs.TryGetValue(channel, out List<Vector4> stored)) uvs.AddRange(stored);
        }

        public void SetUVs(int channel, List<Vector4> uvs) { extraUVs[channel] = new List<Vector4>(uvs); }

        public void Clear()
        {
            verts = new Vector3[0]; norms = new Vector3[0]; tans = new Vector4[0];
            uv0 = new Vector2[0]; uv1 = new Vector2[0]; cols = new Color[0]; tris = new int[0];
            extraUVs.Clear();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (Vector3 v in verts)
            {
                min = new Vector3(System.Math.Min(min.x, v.x), System.Math.Min(min.y, v.y), System.Math.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex gets the normalised sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sum = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 n = Vector3.Cross(verts[tris[i + 1]] - verts[tris[i]], verts[tris[i + 2]] - verts[tris[i]]).normalized;
                for (int k = 0; k < 3; k++) sum[tris[i + k]] += n;
            }
            for (int i = 0; i < sum.Length; i++) sum[i] = sum[i].normalized;
            norms = sum;
        }

        /// <summary>Concatenates the meshes, each one's vertices moved by its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                int start = v.Count;
                foreach (Vector3 p in c.mesh.verts) v.Add(c.transform.MultiplyPoint3x4(p));
                foreach (int i in c.mesh.tris) t.Add(start + i);
                for (int i = 0; i < c.mesh.verts.Length; i++)
                {
                    n.Add(i < c.mesh.norms.Length ? c.transform.MultiplyVector(c.mesh.norms[i]).normalized : Vector3.zero);
                    uv.Add(i < c.mesh.uv0.Length ? c.mesh.uv0[i] : new Vector2(0, 0));
                }
            }
            Clear();
            verts = v.ToArray(); norms = n.ToArray(); uv0 = uv.ToArray(); tris = t.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>Makes an empty Mesh when there is none.</summary>
        public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A plain field here; in Unity, reading renderer.material makes and returns a copy of the
        /// material for that renderer.
        /// </summary>
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        /// <summary>
        /// This stub never fails to find a shader, unlike Unity, where an unknown name gives null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
    }
}

/*
 * A solid for the mesh booleans: a list of polygons in world space. Made from a scene object (each
 * triangle of its mesh, moved to world space, becomes a polygon with the renderer's material) or
 * from the polygons a boolean left; mesh turns the polygons back into a Unity mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALMEREL
{
    public sealed class RALMEREL_Model
    {
        readonly List<GARVEDEX_Polygon> m_Polygons = new List<GARVEDEX_Polygon>();

        public RALMEREL_Model(GameObject gameObject)
        {
            Mesh source = gameObject.GetComponent<MeshFilter>().sharedMesh;
            MeshRenderer renderer = gameObject.GetComponent<MeshRenderer>();
            Material material = renderer ? renderer.material : null;
            GARVEDEX_Vertex[] vertices = source.GetVertices();
            int[] triangles = source.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                List<GARVEDEX_Vertex> triangle = new List<GARVEDEX_Vertex>();
                for (int k = 0; k < 3; k++)
                    triangle.Add(gameObject.transform.TransformVertex(vertices[triangles[i + k]]));
                m_Polygons.Add(new GARVEDEX_Polygon(triangle, material));
            }
        }

        internal RALMEREL_Model(List<GARVEDEX_Polygon> polygons)
        {
            m_Polygons = polygons;
        }

        /// <summary>Copies, so that a tree may flip and split them.</summary>
        internal List<GARVEDEX_Polygon> ToPolygons()
        {
            List<GARVEDEX_Polygon> list = new List<GARVEDEX_Polygon>();
            foreach (GARVEDEX_Polygon p in m_Polygons)
                list.Add(new GARVEDEX_Polygon(p.vertices.ConvertAll(v => new GARVEDEX_Vertex(v)), p.material));
            return list;
        }

        /// <summary>Each polygon as a fan of triangles.</summary>
        public Mesh mesh
        {
            get
            {
                Mesh result = new Mesh();
                List<GARVEDEX_Vertex> vertices = new List<GARVEDEX_Vertex>();
                List<int> triangles = new List<int>();
                foreach (GARVEDEX_Polygon p in m_Polygons)
                {
                    int first = vertices.Count;
                    vertices.AddRange(p.vertices);
                    for (int i = 2; i < p.vertices.Count; i++)
                    {
                        triangles.Add(first);
                        triangles.Add(first + i - 1);
                        triangles.Add(first + i);
                    }
                }
                if (vertices.Count == 0)
                    return result;
                GARVEDEX_VertexUtility.SetMesh(result, vertices);
                result.triangles = triangles.ToArray();
                return result;
            }
        }
    }
}

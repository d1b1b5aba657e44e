/*
 * Holds a face as a vertex list together with its plane and material. Flipping reverses the
 * winding, flips each vertex and flips the plane together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALMEREL
{
    internal sealed class GARVEDEX_Polygon
    {
        public List<GARVEDEX_Vertex> vertices;
        public GARVEDEX_Plane plane;
        public Material material;

        public GARVEDEX_Polygon(List<GARVEDEX_Vertex> list, Material mat)
        {
            // The caller's list is kept, not copied, so Flip reverses that same list. The plane is
            // built from the first three vertices, so at least three are required.
            vertices = list;
            plane = new GARVEDEX_Plane(list[0].position, list[1].position, list[2].position);
            material = mat;
        }

        public void Flip()
        {
            vertices.Reverse();

            for(int i = 0; i < vertices.Count; i++)
                vertices[i].Flip();

            plane.Flip();
        }

        public override string ToString()
        {
            return "normal: " + plane.normal;
        }
    }
}

/*
 * The plane of a polygon: its unit normal, from Unity's clockwise winding, and its distance from
 * the origin. SplitPolygon sorts a polygon against the plane into coplanar-front, coplanar-back,
 * front and back parts, cutting a spanning polygon in two with vertices made by Mix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALMEREL
{
    internal sealed class GARVEDEX_Plane
    {
        /// <summary>
        /// The kinds are bit flags: OR-ing Front (1) with Back (2) gives Spanning (3), while
        /// Coplanar (0) changes nothing, so an OR over all vertices classifies the polygon as a
        /// whole.
        /// </summary>
        const int k_Coplanar = 0;
        const int k_Front = 1;
        const int k_Back = 2;
        const int k_Spanning = 3;

        public Vector3 normal;
        public float w;

        public GARVEDEX_Plane(Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 n = Vector3.Cross(b - a, c - a);
            // Collinear points give a zero cross product, and the division then yields a normal
            // made of NaN components.
            normal = n / n.magnitude;
            // A point p lies on the plane when Dot(normal, p) equals w; this choice makes all
            // three given points satisfy it.
            w = Vector3.Dot(normal, a);
        }

        public GARVEDEX_Plane(Vector3 normal, float w)
        {
            this.normal = normal;
            this.w = w;
        }

        public void Flip()
        {
            // Negating both terms keeps the same set of points but swaps which side counts as
            // front.
            normal = -normal;
            w = -w;
        }

        public void SplitPolygon(GARVEDEX_Polygon polygon, List<GARVEDEX_Polygon> coplanarFront, List<GARVEDEX_Polygon> coplanarBack, List<GARVEDEX_Polygon> front, List<GARVEDEX_Polygon> back)
        {
            int polygonType = 0;
            List<int> types = new List<int>();

            for (int i = 0; i < polygon.vertices.Count; i++)
            {
                // Signed distance of the vertex from the plane: with normal (0,1,0) and w 2, a
                // vertex at height 5 gives t = 3 and counts as front.
                float t = Vector3.Dot(normal, polygon.vertices[i].position) - w;
                int type = t < -RalmeRelBool.k_Epsilon ? k_Back : t > RalmeRelBool.k_Epsilon ? k_Front : k_Coplanar;
                polygonType |= type;
                types.Add(type);
            }

            switch (polygonType)
            {
                case k_Coplanar:
                    // A polygon lying in the plane goes to the front list when it faces the same
                    // way as the plane, otherwise to the back list.
                    if (Vector3.Dot(normal, polygon.plane.normal) > 0)
                        coplanarFront.Add(polygon);
                    else
                        coplanarBack.Add(polygon);
                    break;
                case k_Front:
                    front.Add(polygon);
                    break;
                case k_Back:
                    back.Add(polygon);
                    break;
                case k_Spanning:
                    List<GARVEDEX_Vertex> f = new List<GARVEDEX_Vertex>();
                    List<GARVEDEX_Vertex> b = new List<GARVEDEX_Vertex>();
                    int count = polygon.vertices.Count;
                    for (int i = 0; i < count; i++)
                    {
                        int j = (i + 1) % count;
                        int ti = types[i], tj = types[j];
                        GARVEDEX_Vertex vi = polygon.vertices[i], vj = polygon.vertices[j];
                        // A vertex on the plane is neither front nor back, so it goes into both
                        // pieces; the back piece gets a copy so the two polygons never share a
                        // vertex object.
                        if (ti != k_Back)
                            f.Add(vi);
                        if (ti != k_Front)
                            b.Add(ti != k_Back ? new GARVEDEX_Vertex(vi) : vi);
                        // Only an edge running from front to back or back to front is cut; an edge
                        // with a coplanar end already has that end in both pieces.
                        if ((ti | tj) == k_Spanning)
                        {
                            // Fraction along the edge where it meets the plane: distances of -1 at
                            // vi and 3 at vj give t = 1 / 4.
                            float t = (w - Vector3.Dot(normal, vi.position)) / Vector3.Dot(normal, vj.position - vi.position);
                            GARVEDEX_Vertex v = vi.Mix(vj, t);
                            f.Add(v);
                            b.Add(new GARVEDEX_Vertex(v));
                        }
                    }
                    // A piece with fewer than three vertices encloses no area and is dropped.
                    if (f.Count >= 3)
                        front.Add(new GARVEDEX_Polygon(f, polygon.material));
                    if (b.Count >= 3)
                        back.Add(new GARVEDEX_Polygon(b, polygon.material));
                    break;
            }
        }
    }
}

/*
 * Geometry helpers for a planar graph of Vector3 vertices: they push hole outlines into a
 * GraphTraverse, pull out its closed polygons, prune overlapping ones and triangulate the rest
 * with Poly2Tri, using only x and y and writing z as 0. Clipper checks overlaps on integer
 * coordinates scaled by 1000, while Poly2Tri gets the raw values. Both GetAllTriangles overloads
 * end in calTriangles, which attaches holes to the polygons containing them and emits triangles
 * with one consistent winding. The area and point-in-polygon routines stand alone and do not touch
 * the graph.
 */
using ClipperLib;
using Poly2Tri;
using Poly2Tri.Triangulation.Polygon;
using Poly2Tri.Triangulation.Delaunay;
using Poly2Tri.Utility;
using Poly2Tri.Triangulation;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
public class GraphUtils
{
    /// <summary>
    /// Wraps each point in a new Vertex and hands the ring to the graph. A null graph, a null ring
    /// or fewer than three points is silently ignored, since such a ring cannot bound an area.
    /// </summary>
    public static void AddHole(GraphTraverse<Vector3> g, List<Vector3> aHole)
    {
        if (g == null)
        {
            return;
        }

        if (aHole == null || aHole.Count < 3)
        {
            return;
        }

        List<GraphTraverse<Vector3>.Vertex> vs = new List<GraphTraverse<Vector3>.Vertex>();
        foreach (Vector3 p in aHole)
        {
            vs.Add(new GraphTraverse<Vector3>.Vertex(p));
        }

        g.AddHole(vs);
    }
    /// <summary>
    /// Holes itself must not be null, because foreach over null throws; null or short entries are
    /// skipped one by one inside AddHole.
    /// </summary>
    public static void AddHoles(GraphTraverse<Vector3> g, List<List<Vector3>> Holes)
    {
        foreach (List<Vector3> h in Holes)
        {
            AddHole(g, h);
        }
    }
    /// <summary>
    /// Mirrors AddHole and builds fresh Vertex objects from the points, so whether a hole is found
    /// depends on how GraphTraverse compares vertices, not on the instances passed to AddHole.
    /// </summary>
    public static void RemoveHole(GraphTraverse<Vector3> g, List<Vector3> aHole)
    {
        if (g == null)
        {
            return;
        }

        if (aHole == null || aHole.Count < 3)
        {
            return;
        }

        List<GraphTraverse<Vector3>.Vertex> vs = new List<GraphTraverse<Vector3>.Vertex>();
        foreach (Vector3 p in aHole)
        {
            vs.Add(new GraphTraverse<Vector3>.Vertex(p));
        }

        g.RemoveHole(vs);
    }
    public static void RemoveAllHoles(GraphTraverse<Vector3> g, List<List<Vector3>> Holes)
    {
        foreach (List<Vector3> h in Holes)
        {
            RemoveHole(g, h);
        }
    }
    /// <summary>
    /// Prunes polygonSet in place, keeping group_PolysP and group_PolysC index-aligned with it.
    /// Scanning from the end, polygon i is intersected with each earlier polygon j. If the
    /// intersection covers all of i's area, j is removed; any other overlap removes i and ends the
    /// pass.
    /// </summary>
    private static void OptimizePolygon(List<List<GraphTraverse<Vector3>.Vertex>> polygonSet)
    {
        int setLength = 0;
        int numberOfSets = polygonSet.Count;
        bool shouldBreak = false;
        Polygon p1 = null;
        Polygon p2 = null;
        List<List<PolygonPoint>> group_PolysP = new List<List<PolygonPoint>>();
        List<List<IntPoint>> group_PolysC = new List<List<IntPoint>>();
        Clipper c = new ClipperLib.Clipper(0);
        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        foreach (List<GraphTraverse<Vector3>.Vertex> aSet in polygonSet)
        {
            List<PolygonPoint> polygonP = new List<PolygonPoint>();
            List<IntPoint> polygonC = new List<IntPoint>();
            foreach (GraphTraverse<Vector3>.Vertex gv in aSet)
            {
                PolygonPoint pp = new PolygonPoint(gv.data.x, gv.data.y);
                polygonP.Add(pp);
                // Clipper needs integer coordinates, so x and y are multiplied by 1000, keeping
                // about three decimal places; 1.2345 becomes roughly 1234.
                IntPoint ip= new IntPoint(gv.data.x*1000, gv.data.y*1000);
                polygonC.Add(ip);
            }
            group_PolysP.Add(polygonP);
            group_PolysC.Add(polygonC);
        }
        
        // Each pass stops as soon as polygon i is removed. The outer loop repeats the scan up to
        // the original polygon count so that later passes see the shortened lists.
        for (; setLength < numberOfSets; setLength++)
        {
            shouldBreak = false;
            for (int i = group_PolysP.Count - 1; i >= 1; i--)
            {
                // Removing entries at j shrinks the lists, so i is clamped back to the last valid
                // index before it is used.
                if (i >= group_PolysP.Count)
                {
                    i = group_PolysP.Count - 1;
                }

                p1 = new Polygon(group_PolysP[i]);
                List<List<IntPoint>> subj = new List<List<IntPoint>>() { group_PolysC[i] };
                for (int j = i - 1; j >= 0; j--)
                {

                    p2 = new Polygon(group_PolysP[j]);
                    List<List<IntPoint>> clip = new List<List<IntPoint>>() { group_PolysC[j] };

                    solution.Clear();
                    // One Clipper instance is reused for every pair, so it and solution are
                    // cleared before each pair is added.
                    c.Clear();
                    c.AddPaths(subj, PolyType.ptSubject, true);
                    c.AddPaths(clip, PolyType.ptClip, true);
                    c.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd);

                    if (solution.Count > 0)
                    {
                        // Compares the subject's area with that of the first intersection path,
                        // allowing a tolerance of one millionth of the subject's area. For
                        // example, areas of 1,000,000 and 999,999.5 differ by 0.5, which is under
                        // the tolerance of 1, so this branch is taken.
                        if (Math.Abs(Math.Abs(Clipper.Area(subj[0])) - Math.Abs(Clipper.Area(solution[0]))) < Math.Abs(Clipper.Area(subj[0])) / 1000000)
                        {
                            Debug.Log("p1:" + p1.ToString() + "  p2:" + p2.ToString() + " p2 removed");
                            // All three lists drop the same index, so they stay aligned with each
                            // other.
                            polygonSet.Remove(polygonSet[j]);
                            group_PolysP.Remove(group_PolysP[j]);
                            group_PolysC.Remove(group_PolysC[j]);
                        }
                        else
                        {
                            Debug.Log("p1:" + p1.ToString() + "  p2:" + p2.ToString() + " p1 removed");
                            // After i is removed, subj no longer belongs to the set, so the code
                            // leaves both loops.
                            polygonSet.Remove(polygonSet[i]);
                            group_PolysP.Remove(group_PolysP[i]);
                            group_PolysC.Remove(group_PolysC[i]);
                            shouldBreak = true;
                            break;

                        }

                    }
                }
                if (shouldBreak)
                {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Builds a throwaway Vertex from endPt and asks the graph whether it already holds a matching
    /// vertex; what counts as a match is up to hasVertex.
    /// </summary>
    public static bool hasNewPolygon(GraphTraverse<Vector3> g, Vector3 endPt)
    {
        GraphTraverse<Vector3>.Vertex ptInLst = new GraphTraverse<Vector3>.Vertex(endPt);
        return g.hasVertex(ptInLst);
    }
    /// <summary>
    /// Closes each ring by appending its first point when the last point differs, which changes the
    /// caller's lists. Rings with fewer than three points are dropped. holes may be null, but polys
    /// may not.
    /// </summary>
    public static List<GraphTraverse<Vector3>.Triangle> GetAllTriangles(List<List<Vector3>> polys, List<List<Vector3>> holes)
    {
        List<Polygon> Holes = new List<Polygon>();
        if (holes != null)
        {
            foreach (List<Vector3> gh in holes)
            {
                if (gh.Count >= 3)
                {
                    Vector3 frist_ = gh[0];
                    if (!frist_.Equals(gh[gh.Count - 1]))
                    {
                        gh.Add(gh[0]);
                    }

                    List<PolygonPoint> polygonHolesP = new List<PolygonPoint>();
                    foreach (Vector3 gHole in gh)
                    {
                        PolygonPoint pp = new PolygonPoint(gHole.x, gHole.y);
                        polygonHolesP.Add(pp);
                    }
                    Holes.Add(new Polygon(polygonHolesP));
                }
            }
        }
        List<Polygon> Ps = new List<Polygon>();
        foreach (List<Vector3> gp in polys)
        {
            if (gp.Count >= 3)
            {
                Vector3 frist_ = gp[0];
                if (!frist_.Equals(gp[gp.Count - 1]))
                {
                    gp.Add(gp[0]);
                }
                List<PolygonPoint> polygonP = new List<PolygonPoint>();
                foreach (Vector3 gVertex in gp)
                {
                    PolygonPoint pp = new PolygonPoint(gVertex.x, gVertex.y);
                    polygonP.Add(pp);

                }
                Polygon p = new Polygon(polygonP);

                Ps.Add(p);
            }
        }
        return calTriangles(Ps, Holes);
    }

    /// <summary>
    /// A hole is attached to every polygon that contains the hole's centroid, so a hole whose
    /// centroid falls outside is not attached even if it overlaps. Triangulate fills p.Triangles in
    /// place, and those triangles are read back right after.
    /// </summary>
    public static List<GraphTraverse<Vector3>.Triangle> calTriangles(List<Polygon> polys, List<Polygon> Holes)
    {
        List<GraphTraverse<Vector3>.Triangle> triangles = new List<GraphTraverse<Vector3>.Triangle>();

        foreach (Polygon p in polys)
        {
            foreach (Polygon h in Holes)
            {
                Point2D centroid = h.GetCentroid();
                TriangulationPoint t = new TriangulationPoint(centroid.X, centroid.Y, 3d);
                if (p.IsPointInside(t)) {
                    p.AddHole(h);
                }
            }

            P2T.Triangulate(p, TriangulationAlgorithm.DTSweep);


            foreach (DelaunayTriangle currentTriangulation in p.Triangles)
            {
                GraphTraverse<Vector3>.Vertex point1 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)currentTriangulation.Points[0].X, (float)currentTriangulation.Points[0].Y, 0.0f));
                GraphTraverse<Vector3>.Vertex point2 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)currentTriangulation.Points[1].X, (float)currentTriangulation.Points[1].Y, 0.0f));
                GraphTraverse<Vector3>.Vertex point3 = new GraphTraverse<Vector3>.Vertex(new Vector3((float)currentTriangulation.Points[2].X, (float)currentTriangulation.Points[2].Y, 0.0f));

                GraphTraverse<Vector3>.Triangle temp_tr = new GraphTraverse<Vector3>.Triangle()
                {
                    Q0 = point1,
                    Q1 = point2,
                    Q2 = point3
                };
                // The 2D cross product of Q0→Q1 and Q0→Q2 is negative for clockwise order; when it
                // is zero or positive, Q1 and Q2 are swapped. Example: (0,0),(1,0),(0,1) gives
                // 1·1−0·0=1, so the triangle becomes (0,0),(0,1),(1,0), whose cross product is −1.
                if (!((temp_tr.Q1.data.x - temp_tr.Q0.data.x) * (temp_tr.Q2.data.y - temp_tr.Q0.data.y) - (temp_tr.Q2.data.x - temp_tr.Q0.data.x) * (temp_tr.Q1.data.y - temp_tr.Q0.data.y) < 0))
                {
                    GraphTraverse<Vector3>.Vertex temp_v = temp_tr.Q1;
                    temp_tr.Q1 = temp_tr.Q2;
                    temp_tr.Q2 = temp_v;

                }
                // Duplicates are skipped by comparing the corners in order with ==. Each corner is
                // a new Vertex, so a repeat is caught only if Vertex equality treats separate
                // instances as equal.
                if (!triangles.Exists(tr => tr.Q0 == temp_tr.Q0 && tr.Q1 == temp_tr.Q1 && tr.Q2 == temp_tr.Q2))
                {
                    triangles.Add(temp_tr);

                }
            }
        }
        return triangles;
    }
    /// <summary>
    /// Same path as the list overload, but the outlines come from the graph through GetPolygon2, so
    /// overlapping polygons are pruned first, and the holes come from GetHoles.
    /// </summary>
    public static List<GraphTraverse<Vector3>.Triangle> GetAllTriangles(GraphTraverse<Vector3> g)
    {
        
        List<List<GraphTraverse<Vector3>.Vertex>> Ps = GetPolygon2(g);
        List<Polygon> Holes = new List<Polygon>();
        foreach (List<GraphTraverse<Vector3>.Vertex> gh in g.GetHoles())
        {
            
            List<PolygonPoint> polygonHolesP = new List<PolygonPoint>();
            for (int i = 0; i < gh.Count; i++)
            {
                GraphTraverse<Vector3>.Vertex gHole = gh[i];
                if (gh.Count >= 3)
                {
                    if (!gh[0].Equals(gh[gh.Count - 1]))
                    {
                        gh.Add(gh[0]);
                    }
                    PolygonPoint pp = new PolygonPoint(gHole.data.x, gHole.data.y);
                    polygonHolesP.Add(pp);
                }
            }
            Holes.Add(new Polygon(polygonHolesP));
        }
        List<Polygon> polys = new List<Polygon>();
        foreach (List<GraphTraverse<Vector3>.Vertex> gp in Ps)
        {
            if (gp.Count >= 3)
            {
                if (!gp[0].Equals(gp[gp.Count - 1]))
                {
                    gp.Add(gp[0]);
                }
                // Copies the closed ring into a new list before converting it; the Vertex objects
                // themselves are shared, not cloned.
                List<GraphTraverse<Vector3>.Vertex> polygon = new List<GraphTraverse<Vector3>.Vertex>();
                polygon.AddRange(gp.ToArray());
                List<PolygonPoint> polygonP = new List<PolygonPoint>();
                foreach (GraphTraverse<Vector3>.Vertex gVertex in polygon)
                {
                    PolygonPoint pp = new PolygonPoint(gVertex.data.x, gVertex.data.y);
                    polygonP.Add(pp);

                }
                Polygon p = new Polygon(polygonP);

                polys.Add(p);
            }
        }
        return calTriangles(polys, Holes);
    }

    /// <summary>
    /// Returns the pruned polygons as plain Vector3 lists, copying x, y and z, so callers hold no
    /// references to graph vertices.
    /// </summary>
    public static List<List<Vector3>> GetPolygon(GraphTraverse<Vector3> g)
    {
        List<List<GraphTraverse<Vector3>.Vertex>> ret = GetPolygon2(g);

        List<List<Vector3>> vs = new List<List<Vector3>>();

        foreach (List<GraphTraverse<Vector3>.Vertex> vvs in ret)
        {
            List<Vector3> p = new List<Vector3>();
            foreach (GraphTraverse<Vector3>.Vertex v in vvs)
            {
                Vector3 vec = new Vector3(v.data.x, v.data.y, v.data.z);
                p.Add(vec);
            }
            vs.Add(p);
        }

        return vs;
    }
    /// <summary>
    /// OptimizePolygon edits the list from getPolygon in place, so the same list object is returned
    /// minus the pruned rings.
    /// </summary>
    public static List<List<GraphTraverse<Vector3>.Vertex>> GetPolygon2(GraphTraverse<Vector3> g)
    {
        List<List<GraphTraverse<Vector3>.Vertex>> ret = g.getPolygon();
        OptimizePolygon(ret);
        return ret;
    }
    private static int ptInLineType(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        return 0;
    }


    /// <summary>
    /// Trapezoid form of the shoelace formula over the ring, closed by copying the first point to
    /// the end; each edge adds (x[i+1]−x[i])·(y[i+1]+y[i])/2. For the square
    /// (0,0),(1,0),(1,1),(0,1) only the top edge contributes, giving −1, so counter-clockwise rings
    /// come out negative. An empty list throws on points[0].
    /// </summary>
    private static double SignedPolygonArea(List<Vector3> points)
    {
        // Add the first point to the end.
        int num_points = points.Count;
        Vector3[] pts = new Vector3[num_points + 1];
        points.CopyTo(pts, 0);
        pts[num_points] = points[0];

        // Get the areas.
        double area = 0;
        for (int i = 0; i < num_points; i++)
        {

            area +=
                (pts[i + 1].x - pts[i].x) *
                (pts[i + 1].y + pts[i].y) / 2f;
        }

        return area;
    }
    // Return the polygon's area in "square units."
    public static double GetPolygonArea(List<Vector3> points)
    {
        return Math.Abs(SignedPolygonArea(points));
    }

    /// <summary>
    /// For each edge from the previous vertex j (wrapping from the last) to vertex i, stores the
    /// edge's line as x = y·multiple + constant, so ptInPolygon can get the edge's x at any y with
    /// one multiply and one add. Example: edge (2,4)→(0,0) gives multiple 0.5 and constant 0, so at
    /// y=2 the edge's x is 1. Horizontal edges get multiple 0 and constant xi.
    /// </summary>
    private static void precalc_values(List<GraphTraverse<Vector3>.Vertex> vertexes, out double[] constant, out double[] multiple)
    {
        int i = 0;
        int j = vertexes.Count - 1;

        constant = new double[j + 1];
        multiple = new double[j + 1];

        for (i = 0; i < vertexes.Count; i++)
        {
            if (vertexes[j].data.y == vertexes[i].data.y)
            {
                constant[i] = vertexes[i].data.x;
                multiple[i] = 0;
            }

            else
            {
                constant[i] = vertexes[i].data.x - (vertexes[i].data.y * vertexes[j].data.x) / (vertexes[j].data.y - vertexes[i].data.y) + (vertexes[i].data.y * vertexes[i].data.x) / (vertexes[j].data.y - vertexes[i].data.y);
                multiple[i] = (vertexes[j].data.x - vertexes[i].data.x) / (vertexes[j].data.y - vertexes[i].data.y);
            }
            j = i;
        }
    }

    /// <summary>
    /// Copies the array into a list and defers to the list overload.
    /// </summary>
    public static bool ptInPolygon(GraphTraverse<Vector3>.Vertex[] vertexes, GraphTraverse<Vector3>.Vertex testVertex)
    {
        List<GraphTraverse<Vector3>.Vertex> vs = new List<GraphTraverse<Vector3>.Vertex>();
        vs.AddRange(vertexes);
        return ptInPolygon(vs, testVertex);
    }

    /// <summary>
    /// Even-odd crossing test along y: an edge counts when one end is strictly below the test y and
    /// the other is at or above it. Parity flips when that edge's x at the test y lies left of the
    /// test point, so an odd count means inside.
    /// </summary>
    public static bool ptInPolygon(List<GraphTraverse<Vector3>.Vertex> vertexes, GraphTraverse<Vector3>.Vertex testVertex)
    {
        int i = 0;
        int j = vertexes.Count - 1;
        bool oddNodes = false;
        double[] constant;
        double[] multiple;

        precalc_values(vertexes, out constant, out multiple);

        for (i = 0; i < vertexes.Count; i++)
        {
            if (vertexes[i].data.y < testVertex.data.y && vertexes[j].data.y >= testVertex.data.y || vertexes[j].data.y < testVertex.data.y && vertexes[i].data.y >= testVertex.data.y)
            {
                oddNodes ^= (testVertex.data.y * multiple[i] + constant[i] < testVertex.data.x);
            }

            j = i;
        }

        return oddNodes;
    }

    public static void testPtInLineType()
    {
    }



    /// <summary>
    /// A second crossing test that works along x: an edge counts when the test x falls in the
    /// half-open span between its ends. It flips the flag when the edge passes above the point, as
    /// a vertical ray cast upward would cross it. Fewer than three vertices return false.
    /// </summary>
    public static bool IsInPolygon(GraphTraverse<Vector3>.Vertex[] vertexes, GraphTraverse<Vector3>.Vertex testVertex)
    {
        bool bFlag = false;


        if (vertexes.Length < 3)
        {
            return bFlag;
        }



        Vector3 startPoint = new Vector3(vertexes[vertexes.Length - 1].data.x, vertexes[vertexes.Length - 1].data.y, 0);

        for (int i = 0; i < vertexes.Length; i++)
        {

            Vector3 endPoint = new Vector3(vertexes[i].data.x, vertexes[i].data.y, 0);


            Vector3 lefPoint;

            Vector3 rigPoint;



            // Ordering the ends into left and right keeps rigPoint.x−lefPoint.x positive for
            // counted edges, so the cross-multiplied comparison below needs no division and keeps
            // its direction.
            if (endPoint.x > startPoint.x)

            {

                lefPoint = startPoint;

                rigPoint = endPoint;

            }

            else

            {

                lefPoint = endPoint;

                rigPoint = startPoint;

            }



            if ((endPoint.x < testVertex.data.x) == (testVertex.data.x <= startPoint.x))

            {

                if ((testVertex.data.y - lefPoint.y) * (rigPoint.x - lefPoint.x) <

                    (rigPoint.y - lefPoint.y) * (testVertex.data.x - lefPoint.x))

                {

                    bFlag = !bFlag;

                }

            }



            startPoint = endPoint;

        }

        return bFlag;
    }
}

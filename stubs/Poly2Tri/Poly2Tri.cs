/*
 * An adapter, not the poly2tri library: the types and members of the project's former poly2tri
 * source that GraphUtils calls, in the namespaces it imports. P2T.Triangulate hands the work on to
 * the package Poly2Tri.NetStandard2 (referenced with the alias P2TLib, since its namespace
 * Poly2Tri clashes with these) and fills the polygon's Triangles with the adapter's points.
 */
extern alias P2TLib;
using System.Collections.Generic;
using Poly2Tri.Triangulation;
using Poly2Tri.Triangulation.Delaunay;
using Poly2Tri.Triangulation.Polygon;
using Poly2Tri.Utility;
using Lib = P2TLib::Poly2Tri;

namespace Poly2Tri
{
    public static class P2T
    {
        public static void Triangulate(Polygon polygon, TriangulationAlgorithm algorithm)
        {
            var map = new Dictionary<(double, double), TriangulationPoint>();
            Lib.Polygon lib = ToLibrary(polygon, map);
            foreach (Polygon hole in polygon.Holes)
                lib.AddHole(ToLibrary(hole, map));
            Lib.P2T.Triangulate(lib);
            polygon.Triangles.Clear();
            // A triangle that keeps one of the sweep's own bounding points (left when a hole crosses
            // the outline) lies outside the polygon and is passed over.
            foreach (Lib.DelaunayTriangle t in lib.Triangles)
                if (map.TryGetValue((t.Points[0].X, t.Points[0].Y), out TriangulationPoint a) &&
                    map.TryGetValue((t.Points[1].X, t.Points[1].Y), out TriangulationPoint b) &&
                    map.TryGetValue((t.Points[2].X, t.Points[2].Y), out TriangulationPoint c))
                    polygon.Triangles.Add(new DelaunayTriangle(a, b, c));
        }

        static Lib.Polygon ToLibrary(Polygon polygon, Dictionary<(double, double), TriangulationPoint> map)
        {
            var points = new List<Lib.PolygonPoint>();
            foreach (PolygonPoint p in polygon.Points)
            {
                map[(p.X, p.Y)] = p;
                points.Add(new Lib.PolygonPoint(p.X, p.Y));
            }
            return new Lib.Polygon(points);
        }
    }
}

namespace Poly2Tri.Utility
{
    public class Point2D
    {
        public double X, Y;
        public Point2D(double x, double y) { X = x; Y = y; }
    }
}

namespace Poly2Tri.Triangulation
{
    public class TriangulationPoint
    {
        public double X, Y, Z;
        public TriangulationPoint(double x, double y, double z = 0) { X = x; Y = y; Z = z; }
    }
}

namespace Poly2Tri.Triangulation.Delaunay
{
    public class DelaunayTriangle
    {
        public FixedArray3<TriangulationPoint> Points;
        public DelaunayTriangle(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
        {
            Points[0] = a;
            Points[1] = b;
            Points[2] = c;
        }
    }
}

namespace Poly2Tri.Triangulation.Polygon
{
    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y) : base(x, y) { }
    }

    public class Polygon
    {
        internal readonly List<PolygonPoint> Points;
        internal readonly List<Polygon> Holes = new List<Polygon>();
        public readonly List<DelaunayTriangle> Triangles = new List<DelaunayTriangle>();

        /// <summary>A last point equal to the first is dropped: the callers close their rings.</summary>
        public Polygon(IList<PolygonPoint> points)
        {
            Points = new List<PolygonPoint>(points);
            int n = Points.Count;
            if (n > 1 && Points[0].X == Points[n - 1].X && Points[0].Y == Points[n - 1].Y)
                Points.RemoveAt(n - 1);
        }

        /// <summary>Kept for Triangulate.</summary>
        public void AddHole(Polygon hole) { Holes.Add(hole); }

        /// <summary>The centroid of the polygon's area.</summary>
        public Point2D GetCentroid()
        {
            double area = 0, cx = 0, cy = 0;
            for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
            {
                double cross = Points[j].X * Points[i].Y - Points[i].X * Points[j].Y;
                area += cross;
                cx += (Points[j].X + Points[i].X) * cross;
                cy += (Points[j].Y + Points[i].Y) * cross;
            }
            return new Point2D(cx / (3 * area), cy / (3 * area));
        }

        /// <summary>Even-odd test.</summary>
        public bool IsPointInside(TriangulationPoint p)
        {
            bool inside = false;
            for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
                if ((Points[i].Y > p.Y) != (Points[j].Y > p.Y) &&
                    p.X < (Points[j].X - Points[i].X) * (p.Y - Points[i].Y) / (Points[j].Y - Points[i].Y) + Points[i].X)
                    inside = !inside;
            return inside;
        }
    }
}

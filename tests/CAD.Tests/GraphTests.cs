/*
 * Exercises GraphTraverse<Vector3> and GraphUtils on small graphs in the z = 0 plane: cycle
 * finding after a depth-first traversal, reachability after a breadth-first traversal, adding and
 * removing holes, triangulating a polygon with a hole, and point-in-polygon and area tests. Found
 * polygons are compared as sets of points, so neither vertex order nor starting vertex matters.
 * Expected areas are worked out from the 10 × 10 square ABCD.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using V = GraphTraverse<UnityEngine.Vector3>.Vertex;

public class GraphTests
{
    /// <summary>
    /// Corners of a 10 × 10 square of area 100, listed counterclockwise.
    /// </summary>
    static readonly Vector3 A = new Vector3(0, 0, 0), B = new Vector3(10, 0, 0), C = new Vector3(10, 10, 0), D = new Vector3(0, 10, 0);

    static GraphTraverse<Vector3>.Edge Edge(V a, V b) => new GraphTraverse<Vector3>.Edge { startVertex = a, endVertex = b };

    /// <summary>The square ABCD, scaled, with its four sides and the diagonal AC; listed A, C, B, D,
    /// the traversal finds the square last.</summary>
    static GraphTraverse<Vector3> Square(float scale = 1)
    {
        var g = new GraphTraverse<Vector3>();
        V a = new V(A * scale), b = new V(B * scale), c = new V(C * scale), d = new V(D * scale);
        g.AppendGraphData(new List<V> { a, c, b, d },
            new List<GraphTraverse<Vector3>.Edge> { Edge(a, b), Edge(b, c), Edge(c, d), Edge(d, a), Edge(a, c) });
        return g;
    }

    /// <summary>
    /// HashSet uses Vector3.Equals, which is exact, so points must match exactly, with no float
    /// tolerance.
    /// </summary>
    static HashSet<Vector3> Points(IEnumerable<V> polygon) => new HashSet<Vector3>(polygon.Select(v => v.data));

    [Fact]
    public void DepthFirstTraversalFindsTheCyclesAndGetPolygonKeepsTheTwoTriangles()
    {
        var g = Square();
        g.DFSTraverse();

        // A square with one diagonal has exactly three cycles: ABCD, ABC and ACD.
        Assert.Equal(3, g.getPolygon().Count);
        var min = g.GetMinPolygon().Select(Points).ToList();
        Assert.Equal(2, min.Count);
        Assert.Contains(min, p => p.SetEquals(new[] { A, B, C }));
        Assert.Contains(min, p => p.SetEquals(new[] { A, C, D }));
        Assert.True(Points(g.GetExternalPolygon()).SetEquals(new[] { A, B, C, D }));

        var kept = GraphUtils.GetPolygon(g);
        Assert.Equal(2, kept.Count);
        // Each triangle is half the square: 100 / 2 = 50.
        Assert.All(kept, p => Assert.Equal(50, GraphUtils.GetPolygonArea(p), 3));
        // A small square keeps its two triangles too, not the square.
        g = Square(0.1f);
        g.DFSTraverse();
        kept = GraphUtils.GetPolygon(g);
        Assert.Equal(2, kept.Count);
        // Scaled by 0.1, the sides are 1 long, so each triangle has area 1 / 2 = 0.5.
        Assert.All(kept, p => Assert.Equal(0.5, GraphUtils.GetPolygonArea(p), 3));
    }

    [Fact]
    public void BreadthFirstTraversalMarksOnlyTheComponentOfTheFirstVertex()
    {
        var g = new GraphTraverse<Vector3>();
        // Points (i, i², 0) for i = 0 to 5 are all distinct. The edges form two separate
        // triangles, 0-1-2 and 3-4-5, with no edge between them.
        V[] v = Enumerable.Range(0, 6).Select(i => new V(new Vector3(i, i * i, 0))).ToArray();
        g.AppendGraphData(v.ToList(), new List<GraphTraverse<Vector3>.Edge> {
            Edge(v[0], v[1]), Edge(v[1], v[2]), Edge(v[2], v[0]),
            Edge(v[3], v[4]), Edge(v[4], v[5]), Edge(v[5], v[3]) });

        g.BFSTraverse();

        Assert.All(v.Take(3), x => Assert.True(x.isVisited));
        // Only the triangle holding v[0], the first vertex appended, is reached. The other
        // triangle has no edge to it and stays unvisited.
        Assert.All(v.Skip(3), x => Assert.False(x.isVisited));

        // the graph grows after a traversal: the next one sees the new vertex
        g.DFSTraverse();
        V extra = new V(new Vector3(9, 1, 0));
        // The new vertex is joined to v[0] only, so the next BFS can reach it only through that
        // edge.
        g.AppendGraphData(new List<V> { extra }, new List<GraphTraverse<Vector3>.Edge> { Edge(v[0], extra) });
        g.BFSTraverse();
        Assert.True(extra.isVisited);
    }

    [Fact]
    public void HolesAreAddedAndRemovedByTheirVertices()
    {
        var g = new GraphTraverse<Vector3>();
        var hole = new List<Vector3> { new Vector3(4, 4, 0), new Vector3(6, 4, 0), new Vector3(6, 6, 0), new Vector3(4, 6, 0) };
        var tooSmall = new List<Vector3> { new Vector3(1, 1, 0), new Vector3(2, 1, 0), new Vector3(2, 2, 0) };
        GraphUtils.AddHoles(g, new List<List<Vector3>> { hole, tooSmall });
        // Only one of the two lists is kept. The RemoveHole below empties the holes, so the one
        // kept is the 2 × 2 square and not the triangle of area 0.5.
        Assert.Single(g.GetHoles());

        // The same four corners in another order still remove the hole.
        GraphUtils.RemoveHole(g, new List<Vector3> { hole[2], hole[0], hole[3], hole[1] });
        Assert.Empty(g.GetHoles());

        // C is a vertex of the square graph. (5, 5) lies on the diagonal AC but is not a vertex.
        Assert.True(GraphUtils.hasNewPolygon(Square(), C));
        Assert.False(GraphUtils.hasNewPolygon(Square(), new Vector3(5, 5, 0)));
    }

    static List<Vector3> Hole() => new List<Vector3> { new Vector3(4, 4, 0), new Vector3(6, 4, 0), new Vector3(6, 6, 0), new Vector3(4, 6, 0) };

    /// <summary>
    /// Signed shoelace area of the triangle: positive when Q0, Q1, Q2 run counterclockwise,
    /// negative when they run clockwise.
    /// </summary>
    static double Area(GraphTraverse<Vector3>.Triangle t) =>
        ((t.Q1.data.x - t.Q0.data.x) * (t.Q2.data.y - t.Q0.data.y) - (t.Q2.data.x - t.Q0.data.x) * (t.Q1.data.y - t.Q0.data.y)) / 2.0;

    [Fact]
    public void TriangulationOfASquareWithAHoleCoversItsAreaTurnedOneWay()
    {
        var triangles = GraphUtils.GetAllTriangles(new List<List<Vector3>> { new List<Vector3> { A, B, C, D } }, new List<List<Vector3>> { Hole() });

        // The square's 100 less the 2 × 2 hole's 4 leaves 96. Every triangle's signed area is
        // negative, so all of them are wound clockwise.
        Assert.Equal(96, triangles.Sum(t => -Area(t)), 3);
        Assert.All(triangles, t => Assert.True(Area(t) < 0));
        foreach (var t in triangles)
        {
            float cx = (t.Q0.data.x + t.Q1.data.x + t.Q2.data.x) / 3, cy = (t.Q0.data.y + t.Q1.data.y + t.Q2.data.y) / 3;
            // No triangle's centroid lies strictly inside the hole, so no triangle covers it.
            Assert.False(cx > 4 && cx < 6 && cy > 4 && cy < 6);
        }

        var g = new GraphTraverse<Vector3>();
        V a = new V(A), b = new V(B), c = new V(C), d = new V(D);
        g.AppendGraphData(new List<V> { a, b, c, d },
            new List<GraphTraverse<Vector3>.Edge> { Edge(a, b), Edge(b, c), Edge(c, d), Edge(d, a) });
        g.DFSTraverse();
        GraphUtils.AddHole(g, Hole());
        // Building the same square as a traversed graph and adding the hole through AddHole gives
        // the same 96.
        Assert.Equal(96, GraphUtils.GetAllTriangles(g).Sum(t => -Area(t)), 3);
    }

    [Fact]
    public void PointInPolygonAndArea()
    {
        V[] square = { new V(A), new V(B), new V(C), new V(D) };
        V inside = new V(new Vector3(5, 3, 0)), outside = new V(new Vector3(12, 3, 0));

        Assert.True(GraphUtils.ptInPolygon(square, inside));
        Assert.False(GraphUtils.ptInPolygon(square, outside));
        Assert.True(GraphUtils.IsInPolygon(square, inside));
        Assert.False(GraphUtils.IsInPolygon(square, outside));
        // Two vertices make no polygon, and IsInPolygon reports false for them.
        Assert.False(GraphUtils.IsInPolygon(square.Take(2).ToArray(), inside));

        // A U shape: a 6 × 4 rectangle with a notch cut from x = 2 to x = 4, reaching down to y =
        // 1.5.
        V[] u = new[] { new Vector3(0, 0, 0), new Vector3(6, 0, 0), new Vector3(6, 4, 0), new Vector3(4, 4, 0),
            new Vector3(4, 1.5f, 0), new Vector3(2, 1.5f, 0), new Vector3(2, 4, 0), new Vector3(0, 4, 0) }.Select(p => new V(p)).ToArray();
        V belowNotch = new V(new Vector3(3, 1.4f, 0));
        // (3, 1.4) lies 0.1 below the floor of the notch, so both tests must count it inside even
        // though edges of the notch rise above it.
        Assert.True(GraphUtils.ptInPolygon(u, belowNotch));
        Assert.True(GraphUtils.IsInPolygon(u, belowNotch));
        // Compared exactly, with no precision argument: the square's area must come out as 100.
        Assert.Equal(100, GraphUtils.GetPolygonArea(new List<Vector3> { A, B, C, D }));
    }
}

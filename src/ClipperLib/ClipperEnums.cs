/*
 * Option enums for the Clipper polygon library. They choose the boolean operation, the role of
 * each path, the fill rule and how offset outlines are joined and ended.
 */
namespace ClipperLib
{
    public enum ClipType
    {
        ctIntersection = 0,
        ctUnion = 1,
        ctDifference = 2,
        ctXor = 3,
    }

    internal enum Direction
    {
        dRightToLeft = 0,
        dLeftToRight = 1,
    }

    internal enum EdgeSide
    {
        esLeft = 0,
        esRight = 1,
    }

    public enum EndType
    {
        etClosedPolygon = 0,
        etClosedLine = 1,
        etOpenButt = 2,
        etOpenSquare = 3,
        etOpenRound = 4,
    }

    public enum JoinType
    {
        jtSquare = 0,
        jtRound = 1,
        jtMiter = 2,
    }

    /// <summary>
    /// Decides which regions count as inside: by alternating crossings, by a non-zero winding
    /// count, or by positive or negative winding only.
    /// </summary>
    public enum PolyFillType
    {
        pftEvenOdd = 0,
        pftNonZero = 1,
        pftPositive = 2,
        pftNegative = 3,
    }

    public enum PolyType
    {
        ptSubject = 0,
        ptClip = 1,
    }
}

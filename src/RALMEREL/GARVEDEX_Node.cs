/*
 * A BSP tree of polygons. Each node splits space by the plane of its first polygon and keeps the
 * polygons that lie in that plane; the rest go to the front and back subtrees. Union, Subtract and
 * Intersect clip each tree by the other, inverting where the operation needs the inside.
 */
using System.Collections.Generic;

namespace RALMEREL
{
    internal sealed class GARVEDEX_Node
    {
        public List<GARVEDEX_Polygon> polygons = new List<GARVEDEX_Polygon>();
        public GARVEDEX_Node front;
        public GARVEDEX_Node back;
        public GARVEDEX_Plane plane;

        public GARVEDEX_Node() { }

        public GARVEDEX_Node(List<GARVEDEX_Polygon> list)
        {
            Build(list);
        }

        public static GARVEDEX_Node Union(GARVEDEX_Node a, GARVEDEX_Node b)
        {
            Merge(a, b);
            return new GARVEDEX_Node(a.AllPolygons());
        }

        public static GARVEDEX_Node Subtract(GARVEDEX_Node a, GARVEDEX_Node b)
        {
            a.Invert();
            Merge(a, b);
            a.Invert();
            return new GARVEDEX_Node(a.AllPolygons());
        }

        /// <summary>Adds to a the parts of b outside it, after removing the parts of a inside b.</summary>
        static void Merge(GARVEDEX_Node a, GARVEDEX_Node b)
        {
            a.ClipTo(b);
            b.ClipTo(a);
            b.Invert();
            b.ClipTo(a);
            b.Invert();
            a.Build(b.AllPolygons());
        }

        public static GARVEDEX_Node Intersect(GARVEDEX_Node a, GARVEDEX_Node b)
        {
            a.Invert();
            b.ClipTo(a);
            b.Invert();
            a.ClipTo(b);
            b.ClipTo(a);
            a.Build(b.AllPolygons());
            a.Invert();
            return new GARVEDEX_Node(a.AllPolygons());
        }

        /// <summary>Swaps inside and outside.</summary>
        public void Invert()
        {
            foreach (GARVEDEX_Polygon p in polygons)
                p.Flip();
            plane?.Flip();
            front?.Invert();
            back?.Invert();
            GARVEDEX_Node tmp = front;
            front = back;
            back = tmp;
        }

        /// <summary>Removes the parts of the list that lie inside this tree's solid.</summary>
        public List<GARVEDEX_Polygon> ClipPolygons(List<GARVEDEX_Polygon> list)
        {
            if (plane == null)
                return new List<GARVEDEX_Polygon>(list);

            List<GARVEDEX_Polygon> listFront = new List<GARVEDEX_Polygon>();
            List<GARVEDEX_Polygon> listBack = new List<GARVEDEX_Polygon>();
            foreach (GARVEDEX_Polygon p in list)
                plane.SplitPolygon(p, listFront, listBack, listFront, listBack);

            if (front != null)
                listFront = front.ClipPolygons(listFront);
            listBack = back != null ? back.ClipPolygons(listBack) : new List<GARVEDEX_Polygon>();
            listFront.AddRange(listBack);
            return listFront;
        }

        /// <summary>Removes the parts of this tree's polygons that lie inside the other tree.</summary>
        public void ClipTo(GARVEDEX_Node other)
        {
            polygons = other.ClipPolygons(polygons);
            front?.ClipTo(other);
            back?.ClipTo(other);
        }

        public List<GARVEDEX_Polygon> AllPolygons()
        {
            List<GARVEDEX_Polygon> list = new List<GARVEDEX_Polygon>(polygons);
            if (front != null)
                list.AddRange(front.AllPolygons());
            if (back != null)
                list.AddRange(back.AllPolygons());
            return list;
        }

        /// <summary>Adds the polygons to the tree, splitting them by the planes they meet.</summary>
        public void Build(List<GARVEDEX_Polygon> list)
        {
            if (list.Count < 1)
                return;

            if (plane == null)
                plane = new GARVEDEX_Plane(list[0].plane.normal, list[0].plane.w);

            List<GARVEDEX_Polygon> listFront = new List<GARVEDEX_Polygon>();
            List<GARVEDEX_Polygon> listBack = new List<GARVEDEX_Polygon>();
            foreach (GARVEDEX_Polygon p in list)
                plane.SplitPolygon(p, polygons, polygons, listFront, listBack);

            if (listFront.Count > 0)
            {
                front ??= new GARVEDEX_Node();
                front.Build(listFront);
            }
            if (listBack.Count > 0)
            {
                back ??= new GARVEDEX_Node();
                back.Build(listBack);
            }
        }
    }
}

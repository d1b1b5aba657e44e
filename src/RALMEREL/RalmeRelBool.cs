/*
 * Runs mesh boolean operations on two scene objects. Each object is wrapped as an RALMEREL_Model,
 * turned into polygons and loaded into a GARVEDEX_Node tree. The two trees are combined by union,
 * subtraction or intersection, and every polygon left in the result is gathered into a new
 * RALMEREL_Model, which is returned. The three methods differ only in which node operation they
 * call.
 */
using UnityEngine;

namespace RALMEREL
{
    public static class RalmeRelBool
    {
        internal const float k_Epsilon = 0.00001f;

        // Combine two meshes into one.
        // Only vertices that are part of the final mesh will remain.
        public static RALMEREL_Model Union(GameObject lhs, GameObject rhs)
        {
            var lhsBrush = new RALMEREL_Model(lhs);
            var rhsBrush = new RALMEREL_Model(rhs);

            var lhsNode = new GARVEDEX_Node(lhsBrush.ToPolygons());
            var rhsNode = new GARVEDEX_Node(rhsBrush.ToPolygons());

            var result_polygons = GARVEDEX_Node.Union(lhsNode, rhsNode).AllPolygons();
            var result = new RALMEREL_Model(result_polygons);
            
            return result;
        }
        /// <summary>
        /// Order matters: the result is the left mesh with the volume of the right mesh cut away.
        /// </summary>
        public static RALMEREL_Model Subtract(GameObject lhs, GameObject rhs)
        {
            var lhsBrush = new RALMEREL_Model(lhs);
            var rhsBrush = new RALMEREL_Model(rhs);

            var lhsNode = new GARVEDEX_Node(lhsBrush.ToPolygons());
            var rhsNode = new GARVEDEX_Node(rhsBrush.ToPolygons());

            var result_polygons = GARVEDEX_Node.Subtract(lhsNode, rhsNode).AllPolygons();
            var result = new RALMEREL_Model(result_polygons);
            
            return result;
        }

        /// <summary>
        /// Keeps only the volume that both meshes share.
        /// </summary>
        public static RALMEREL_Model Intersect(GameObject lhs, GameObject rhs)
        {
            var lhsBrush = new RALMEREL_Model(lhs);
            var rhsBrush = new RALMEREL_Model(rhs);

            var lhsNode = new GARVEDEX_Node(lhsBrush.ToPolygons());
            var rhsNode = new GARVEDEX_Node(rhsBrush.ToPolygons());

            var result_polygons = GARVEDEX_Node.Intersect(lhsNode, rhsNode).AllPolygons();
            var result = new RALMEREL_Model(result_polygons);
            
            return result;
        }
    }
}

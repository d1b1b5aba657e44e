/*
 * Moves vertex data between per-vertex records and Unity Mesh channels, and blends or transforms
 * single vertices. GetVertices reads every mesh channel into records, but takes a channel only
 * when its length matches the vertex count. SetMesh goes the other way: it splits the records into
 * per-channel arrays through GetArrays, clears the mesh and then assigns them. Which channels
 * exist is decided from the first vertex alone, so every vertex in a list is expected to carry the
 * same attributes. Mix and TransformVertex each build a fresh vertex and only read their inputs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RALMEREL
{
    /// <summary>
    /// Extensions for manipulating Vertex arrays & Unity Meshes.
    /// </summary>
    internal static class GARVEDEX_VertexUtility
    {
        /// <summary>
        /// A convenient method for splitting a Vertex array into a MeshTopology.Triangle compatible index & vertex array.
        /// </summary>
        /// <param name="vertices">The Vertex array to iterate.</param>
        /// <param name="position">An array of corresponding vertex.position.</param>
        /// <param name="color">An array of corresponding vertex.color.</param>
        /// <param name="uv0">An array of corresponding vertex.uv0.</param>
        /// <param name="normal">An array of corresponding vertex.normal.</param>
        /// <param name="tangent">An array of corresponding vertex.tangent.</param>
        /// <param name="uv2">An array of corresponding vertex.uv2.</param>
        /// <param name="uv3">An array of corresponding vertex.uv3.</param>
        /// <param name="uv4">An array of corresponding vertex.uv4.</param>
        public static void GetArrays(IList<GARVEDEX_Vertex> vertices,
            out Vector3[] position,
            out Color[] color,
            out Vector2[] uv0,
            out Vector3[] normal,
            out Vector4[] tangent,
            out Vector2[] uv2,
            out List<Vector4> uv3,
            out List<Vector4> uv4)
        {
            // Passing All means each output is filled exactly when the first vertex has that
            // attribute.
            GetArrays(vertices, out position, out color, out uv0, out normal, out tangent, out uv2, out uv3, out uv4, GARVEDEX_VertexAttributes.All);
        }

        /// <summary>
        /// A convenient method for splitting a Vertex array into a MeshTopology.Triangle compatible index & vertex array.
        /// </summary>
        /// <param name="vertices">The Vertex array to iterate.</param>
        /// <param name="position">An array of corresponding vertex.position.</param>
        /// <param name="color">An array of corresponding vertex.color.</param>
        /// <param name="uv0">An array of corresponding vertex.uv0.</param>
        /// <param name="normal">An array of corresponding vertex.normal.</param>
        /// <param name="tangent">An array of corresponding vertex.tangent.</param>
        /// <param name="uv2">An array of corresponding vertex.uv2.</param>
        /// <param name="uv3">An array of corresponding vertex.uv3.</param>
        /// <param name="uv4">An array of corresponding vertex.uv4.</param>
        /// <param name="attributes">Only attributes specified in this mask will be copied.</param>
        /// <remarks>An output is null when its attribute is not in the mask or the first vertex does not have it.</remarks>
        public static void GetArrays(IList<GARVEDEX_Vertex> vertices,
            out Vector3[] position,
            out Color[] color,
            out Vector2[] uv0,
            out Vector3[] normal,
            out Vector4[] tangent,
            out Vector2[] uv2,
            out List<Vector4> uv3,
            out List<Vector4> uv4,
            GARVEDEX_VertexAttributes attributes)
        {
            if (vertices == null)
                throw new System.ArgumentNullException("vertices");

            int len = vertices.Count;
            // An empty list reads its flags from a newly constructed vertex, so each output is
            // then either null or an empty array or list.
            GARVEDEX_Vertex v = len >= 1 ? vertices[0] : new GARVEDEX_Vertex();
            // Each flag needs both the mask bit and the attribute on the first vertex. For
            // example, a mask of Position | Normal on vertices that also have color yields
            // position and normal arrays, while color stays null.
            bool getPosition    = ((attributes & GARVEDEX_VertexAttributes.Position) == GARVEDEX_VertexAttributes.Position  )   && v.hasPosition;
            bool getColor       = ((attributes & GARVEDEX_VertexAttributes.Color   ) == GARVEDEX_VertexAttributes.Color  )       && v.hasColor;
            bool getUv0         = ((attributes & GARVEDEX_VertexAttributes.Texture0) == GARVEDEX_VertexAttributes.Texture0)      && v.hasUV0;
            bool getNormal      = ((attributes & GARVEDEX_VertexAttributes.Normal  ) == GARVEDEX_VertexAttributes.Normal  )       && v.hasNormal;
            bool getTangent     = ((attributes & GARVEDEX_VertexAttributes.Tangent ) == GARVEDEX_VertexAttributes.Tangent )      && v.hasTangent;
            bool getUv2         = ((attributes & GARVEDEX_VertexAttributes.Texture1) == GARVEDEX_VertexAttributes.Texture1)      && v.hasUV2;
            bool getUv3         = ((attributes & GARVEDEX_VertexAttributes.Texture2) == GARVEDEX_VertexAttributes.Texture2)      && v.hasUV3;
            bool getUv4         = ((attributes & GARVEDEX_VertexAttributes.Texture3) == GARVEDEX_VertexAttributes.Texture3)      && v.hasUV4;

            position    = getPosition   ? new Vector3[len]          : null;
            color       = getColor      ? new Color[len]            : null;
            uv0         = getUv0        ? new Vector2[len]          : null;
            normal      = getNormal     ? new Vector3[len]          : null;
            tangent     = getTangent    ? new Vector4[len]          : null;
            uv2         = getUv2        ? new Vector2[len]          : null;
            // The two extra UV channels are lists with capacity len and are filled with Add, which
            // matches the List<Vector4> form that Mesh.SetUVs takes.
            uv3         = getUv3        ? new List<Vector4>(len)    : null;
            uv4         = getUv4        ? new List<Vector4>(len)    : null;

            // Later vertices are read without checking their own flags; the first vertex's layout
            // is taken to hold for the whole list.
            for(int i = 0; i < len; i++)
            {
                if(getPosition)
                    position[i] = vertices[i].position;

                if(getColor)
                    color[i] = vertices[i].color;

                if(getUv0)
                    uv0[i] = vertices[i].uv0;

                if(getNormal)
                    normal[i] = vertices[i].normal;

                if(getTangent)
                    tangent[i] = vertices[i].tangent;

                if(getUv2)
                    uv2[i] = vertices[i].uv2;

                // Each field is written at the same index i in its own output, so index i of every
                // filled output describes vertex i.
                if(getUv3)
                    uv3.Add(vertices[i].uv3);

                if(getUv4)
                    uv4.Add(vertices[i].uv4);
            }
        }

        /// <summary>
        /// Get vertices array from a mesh.
        /// </summary>
        /// <param name="mesh">The source mesh.</param>
        /// <returns>A Vertex array with values populated from mesh.</returns>
        public static GARVEDEX_Vertex[] GetVertices(this Mesh mesh)
        {
            // A null mesh gives null rather than an exception, unlike SetMesh.
            if (mesh == null)
                return null;

            int cnt = mesh.vertexCount;
            GARVEDEX_Vertex[] v = new GARVEDEX_Vertex[cnt];

            // Unity returns an empty array for a channel the mesh lacks, so the length checks
            // below decide which channels are copied, not null checks alone. A channel of any
            // other length is skipped as well.
            Vector3[] pos = mesh.vertices;
            Color[] color = mesh.colors;
            Vector3[] nrm = mesh.normals;
            Vector4[] tan = mesh.tangents;
            Vector2[] uv0 = mesh.uv;
            Vector2[] uv2 = mesh.uv2;
            List<Vector4> uv3List = new List<Vector4>();
            List<Vector4> uv4List = new List<Vector4>();

            // UV channels are zero-based: 0 and 1 are uv and uv2, so channels 2 and 3 fill uv3 and
            // uv4.
            mesh.GetUVs(2, uv3List);
            mesh.GetUVs(3, uv4List);

            bool hasPos = pos != null      && pos.Length      == cnt;
            bool hasCol = color != null    && color.Length    == cnt;
            bool hasNrm = nrm != null      && nrm.Length      == cnt;
            bool hasTan = tan != null      && tan.Length      == cnt;
            bool hasUv0 = uv0 != null      && uv0.Length      == cnt;
            bool hasUv2 = uv2 != null      && uv2.Length      == cnt;
            // GetUVs leaves the list empty when the channel is absent, so this count check covers
            // both absence and a length mismatch.
            bool hasUv3 = uv3List.Count     == cnt;
            bool hasUv4 = uv4List.Count     == cnt;

            for(int i = 0; i < cnt; i++)
            {
                // Each vertex starts empty and receives only the channels that passed the checks
                // above.
                v[i] = new GARVEDEX_Vertex();

                if(hasPos) v[i].position = pos[i];
                if(hasCol) v[i].color = color[i];
                if(hasNrm) v[i].normal = nrm[i];
                if(hasTan) v[i].tangent = tan[i];
                if(hasUv0) v[i].uv0 = uv0[i];
                if(hasUv2) v[i].uv2 = uv2[i];
                if(hasUv3) v[i].uv3 = uv3List[i];
                if(hasUv4) v[i].uv4 = uv4List[i];
            }

            return v;
        }

        /// <summary>
        /// Build a mesh based on preset arrays.
        /// </summary>
        /// <param name="mesh">Mesh object to store data.</param>
        /// <param name="vertices">The vertices whose attributes are copied into the mesh.</param>
        public static void SetMesh(Mesh mesh, IList<GARVEDEX_Vertex> vertices)
        {
            if (mesh == null)
                throw new ArgumentNullException("mesh");

            if (vertices == null)
                throw new ArgumentNullException("vertices");

            Vector3[] position;
            Color[] color;
            Vector2[] uv0;
            Vector3[] normal;
            Vector4[] tangent;
            Vector2[] uv2;
            List<Vector4> uv3;
            List<Vector4> uv4;

            // GetArrays is called with all attributes, so an output is null exactly where the
            // first vertex lacks that attribute. The has-checks below mirror this, so no null
            // array is assigned to the mesh.
            GetArrays(vertices, out position, out color, out uv0, out normal, out tangent, out uv2, out uv3, out uv4);

            // Clear removes the old vertex data and triangles, so old channels of another length
            // cannot clash with the new ones, and the mesh holds no indices when this returns.
            mesh.Clear();

            // Requires at least one vertex: GetArrays accepts an empty list, but indexing here
            // then throws.
            GARVEDEX_Vertex v = vertices[0];

            // Positions are assigned before any other channel because Unity checks each later
            // channel's length against the vertex count set here.
            if(v.hasPosition)
                mesh.vertices = position;

            if(v.hasColor)
                mesh.colors = color;

            if(v.hasUV0)
                mesh.uv = uv0;

            if(v.hasNormal)
                mesh.normals = normal;

            if(v.hasTangent)
                mesh.tangents = tangent;

            if(v.hasUV2)
                mesh.uv2 = uv2;

            if(v.hasUV3 && uv3 != null)
                mesh.SetUVs(2, uv3);

            if(v.hasUV4 && uv4 != null)
                mesh.SetUVs(3, uv4);
        }

        /// <summary>
        /// Interpolate a new Vertex between two vertices based on a weighted value between their attributes.
        /// </summary>
        /// <param name="x">The starting vertex.</param>
        /// <param name="y">The ending vertex.</param>
        /// <param name="weight">The linear weight between each vertex.</param>
        /// <returns>A new vertex composed of weighted values of the passed vertices.</returns>
        public static GARVEDEX_Vertex Mix(this GARVEDEX_Vertex x, GARVEDEX_Vertex y, float weight)
        {
            // Weight 0 returns x's values and weight 1 returns y's. For weight 0.25 with positions
            // (0,0,0) and (4,0,0), inv is 0.75 and the result is (1,0,0). Weights outside 0 to 1
            // are not clamped, so they extrapolate.
            float inv = 1f - weight;

            GARVEDEX_Vertex v = new GARVEDEX_Vertex();
            // Position is always blended, with no check of either vertex's position flag.
            v.position = x.position * inv + y.position * weight;

            // Each other attribute is blended only when both vertices have it. If only one has it,
            // that value is copied unchanged; if neither does, the new vertex leaves it unset.
            if(x.hasColor && y.hasColor)
                v.color = x.color * inv + y.color * weight;
            else if(x.hasColor)
                v.color = x.color;
            else if(y.hasColor)
                v.color = y.color;

            if(x.hasNormal && y.hasNormal)
                v.normal = x.normal * inv + y.normal * weight;
            else if(x.hasNormal)
                v.normal = x.normal;
            else if(y.hasNormal)
                v.normal = y.normal;

            if(x.hasTangent && y.hasTangent)
                v.tangent = x.tangent * inv + y.tangent * weight;
            else if(x.hasTangent)
                v.tangent = x.tangent;
            else if(y.hasTangent)
                v.tangent = y.tangent;

            if(x.hasUV0 && y.hasUV0)
                v.uv0 = x.uv0 * inv + y.uv0 * weight;
            else if(x.hasUV0)
                v.uv0 = x.uv0;
            else if(y.hasUV0)
                v.uv0 = y.uv0;

            if(x.hasUV2 && y.hasUV2)
                v.uv2 = x.uv2 * inv + y.uv2 * weight;
            else if(x.hasUV2)
                v.uv2 = x.uv2;
            else if(y.hasUV2)
                v.uv2 = y.uv2;

            if(x.hasUV3 && y.hasUV3)
                v.uv3 = x.uv3 * inv + y.uv3 * weight;
            else if(x.hasUV3)
                v.uv3 = x.uv3;
            else if(y.hasUV3)
                v.uv3 = y.uv3;

            if(x.hasUV4 && y.hasUV4)
                v.uv4 = x.uv4 * inv + y.uv4 * weight;
            else if(x.hasUV4)
                v.uv4 = x.uv4;
            else if(y.hasUV4)
                v.uv4 = y.uv4;

            return v;
        }

        /// <summary>
        /// Transform vertex to world space according to Transform T.
        /// </summary>
        /// <param name="transform">The transform giving the world space.</param>
        /// <param name="vertex">The vertex to transform.</param>
        /// <returns>A new vertex in world space.</returns>
        public static GARVEDEX_Vertex TransformVertex(this Transform transform, GARVEDEX_Vertex vertex)
        {
            // Only attributes that the source vertex reports through HasArrays are copied, so
            // attributes the source lacks stay unset on the result.
            GARVEDEX_Vertex v = new GARVEDEX_Vertex();

            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Position))
                v.position = transform.TransformPoint(vertex.position);
            // Color and all UV channels are copied unchanged because they do not depend on space.
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Color))
                v.color = vertex.color;
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Normal))
                v.normal = transform.TransformDirection(vertex.normal);
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Tangent))
            {
                Vector3 tangent = transform.rotation * (Vector3)vertex.tangent;
                v.tangent = new Vector4(tangent.x, tangent.y, tangent.z, vertex.tangent.w);
            }
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Texture0))
                v.uv0 = vertex.uv0;
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Texture1))
                v.uv2 = vertex.uv2;
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Texture2))
                v.uv3 = vertex.uv3;
            if(vertex.HasArrays(GARVEDEX_VertexAttributes.Texture3))
                v.uv4 = vertex.uv4;

            return v;
        }
    }
}

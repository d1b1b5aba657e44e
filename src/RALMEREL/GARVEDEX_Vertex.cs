/*
 * One mesh vertex with every channel a Unity mesh can carry. Assigning a channel marks it as held,
 * so a vertex read from a mesh keeps only the channels that mesh has.
 */
using UnityEngine;

namespace RALMEREL
{
    internal sealed class GARVEDEX_Vertex
    {
        Vector3 m_Position;
        Color m_Color;
        Vector3 m_Normal;
        Vector4 m_Tangent;
        Vector2 m_UV0;
        Vector2 m_UV2;
        Vector4 m_UV3;
        Vector4 m_UV4;
        /// <summary>
        /// Bit flags for the channels that hold a value; only the property setters add flags and
        /// nothing in this class removes them, so a new vertex starts with none.
        /// </summary>
        GARVEDEX_VertexAttributes m_Attributes;

        public GARVEDEX_Vertex() { }

        /// <summary>
        /// Copies every channel and the flags, so the copy holds the same channels; all fields are
        /// value types, so later changes to one vertex leave the other alone.
        /// </summary>
        public GARVEDEX_Vertex(GARVEDEX_Vertex v)
        {
            m_Position = v.m_Position;
            m_Color = v.m_Color;
            m_Normal = v.m_Normal;
            m_Tangent = v.m_Tangent;
            m_UV0 = v.m_UV0;
            m_UV2 = v.m_UV2;
            m_UV3 = v.m_UV3;
            m_UV4 = v.m_UV4;
            m_Attributes = v.m_Attributes;
        }

        /// <summary>
        /// Any assignment marks the channel as held, even one that stores the default value.
        /// </summary>
        public Vector3 position { get { return m_Position; } set { m_Position = value; m_Attributes |= GARVEDEX_VertexAttributes.Position; } }
        public Color color { get { return m_Color; } set { m_Color = value; m_Attributes |= GARVEDEX_VertexAttributes.Color; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; m_Attributes |= GARVEDEX_VertexAttributes.Normal; } }
        public Vector4 tangent { get { return m_Tangent; } set { m_Tangent = value; m_Attributes |= GARVEDEX_VertexAttributes.Tangent; } }
        public Vector2 uv0 { get { return m_UV0; } set { m_UV0 = value; m_Attributes |= GARVEDEX_VertexAttributes.Texture0; } }
        /// <summary>
        /// The UV flags go by order rather than by the number in the property name: uv0 marks
        /// Texture0, uv2 Texture1, uv3 Texture2 and uv4 Texture3.
        /// </summary>
        public Vector2 uv2 { get { return m_UV2; } set { m_UV2 = value; m_Attributes |= GARVEDEX_VertexAttributes.Texture1; } }
        public Vector4 uv3 { get { return m_UV3; } set { m_UV3 = value; m_Attributes |= GARVEDEX_VertexAttributes.Texture2; } }
        public Vector4 uv4 { get { return m_UV4; } set { m_UV4 = value; m_Attributes |= GARVEDEX_VertexAttributes.Texture3; } }

        public bool hasPosition { get { return HasArrays(GARVEDEX_VertexAttributes.Position); } }
        public bool hasColor { get { return HasArrays(GARVEDEX_VertexAttributes.Color); } }
        public bool hasNormal { get { return HasArrays(GARVEDEX_VertexAttributes.Normal); } }
        public bool hasTangent { get { return HasArrays(GARVEDEX_VertexAttributes.Tangent); } }
        public bool hasUV0 { get { return HasArrays(GARVEDEX_VertexAttributes.Texture0); } }
        public bool hasUV2 { get { return HasArrays(GARVEDEX_VertexAttributes.Texture1); } }
        public bool hasUV3 { get { return HasArrays(GARVEDEX_VertexAttributes.Texture2); } }
        public bool hasUV4 { get { return HasArrays(GARVEDEX_VertexAttributes.Texture3); } }

        /// <summary>True when the vertex holds every attribute in the mask.</summary>
        public bool HasArrays(GARVEDEX_VertexAttributes mask)
        {
            // A mask of several flags needs all of them: with Position and Normal held,
            // Position|Normal gives true but Position|Color gives false; a mask of zero always
            // gives true.
            return (m_Attributes & mask) == mask;
        }

        /// <summary>Turns the normal round, for a polygon whose facing is flipped.</summary>
        public void Flip()
        {
            // Only the normal changes, and only when the vertex holds one; the tangent and the
            // other channels keep their values.
            if (hasNormal)
                m_Normal = -m_Normal;
        }
    }
}

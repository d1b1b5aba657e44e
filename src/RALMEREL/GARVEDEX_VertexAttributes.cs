/*
 * Bit flags choosing vertex channels; Lightmap and Texture1 share value 4, so they cannot be told
 * apart.
 */
namespace RALMEREL
{
    [System.Flags]
    internal enum GARVEDEX_VertexAttributes
    {
        Position = 1,
        Texture0 = 2,
        Texture1 = 4,
        Lightmap = 4,
        Texture2 = 8,
        Texture3 = 16,
        Color = 32,
        Normal = 64,
        Tangent = 128,
        All = 255,
    }
}

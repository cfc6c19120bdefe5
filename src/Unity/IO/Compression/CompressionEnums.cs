/*
 * Compression mode, and DEFLATE block types whose values 0, 1 and 2 match the format's two-bit
 * BTYPE field: stored, fixed Huffman and dynamic Huffman.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2,
    }

    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1,
    }
}

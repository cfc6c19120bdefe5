/*
 * Contracts for the MessagePack decoders, one per kind of value. Each Read decodes the value that
 * starts at offset in bytes and reports through readSize how many bytes it used. The caller moves
 * offset forward by that count before the next read.
 */
using System;

namespace MessagePack.Decoders
{
    /// <summary>
    /// MessagePack array headers hold counts of up to 32 bits, hence the uint.
    /// </summary>
    internal interface IArrayHeaderDecoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Takes no buffer or offset, so its result depends only on the decoder instance it is called
    /// on.
    /// </summary>
    internal interface IBooleanDecoder
    {
        bool Read();
    }

    internal interface IByteDecoder
    {
        byte Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IBytesDecoder
    {
        byte[] Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Returns an ArraySegment&lt;byte&gt; (an array plus an offset and a count) instead of a new
    /// byte[].
    /// </summary>
    internal interface IBytesSegmentDecoder
    {
        ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IDateTimeDecoder
    {
        DateTime Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IDoubleDecoder
    {
        double Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IExtDecoder
    {
        ExtensionResult Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IExtHeaderDecoder
    {
        ExtensionHeader Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IInt16Decoder
    {
        short Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IInt32Decoder
    {
        int Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IInt64Decoder
    {
        long Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Like an array header, a map header gives a 32-bit unsigned count.
    /// </summary>
    internal interface IMapHeaderDecoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Has no readSize; its single int return is its only result.
    /// </summary>
    internal interface IReadNextDecoder
    {
        int Read(byte[] bytes, int offset);
    }

    internal interface ISByteDecoder
    {
        sbyte Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface ISingleDecoder
    {
        float Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IStringDecoder
    {
        string Read(byte[] bytes, int offset, out int readSize);
    }

    /// <summary>
    /// Same signature as IBytesSegmentDecoder, so one public method on a type can implement both
    /// interfaces.
    /// </summary>
    internal interface IStringSegmentDecoder
    {
        ArraySegment<byte> Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IUInt16Decoder
    {
        ushort Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IUInt32Decoder
    {
        uint Read(byte[] bytes, int offset, out int readSize);
    }

    internal interface IUInt64Decoder
    {
        ulong Read(byte[] bytes, int offset, out int readSize);
    }
}

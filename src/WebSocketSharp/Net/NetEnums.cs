/*
 * HTTP authentication scheme flags, and the parse states for request lines, headers, chunked
 * bodies and line endings.
 */
using System;

namespace WebSocketSharp.Net
{
    /// <summary>
    /// Each value is a single bit, so values combine with |: Digest | Basic is 9, and None 0 is the
    /// empty set.
    /// </summary>
    [Flags]
    public enum AuthenticationSchemes
    {
        None = 0,
        Digest = 1,
        Basic = 8,
        Anonymous = 32768,
    }

    internal enum InputChunkState
    {
        None = 0,
        Body = 1,
        BodyFinished = 2,
        Trailer = 3,
    }

    internal enum InputState
    {
        RequestLine = 0,
        Headers = 1,
    }

    internal enum LineState
    {
        None = 0,
        CR = 1,
        LF = 2,
    }
}

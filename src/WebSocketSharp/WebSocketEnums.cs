/*
 * WebSocket frame fields and connection states, stored as byte or ushort enums.
 */
namespace WebSocketSharp
{
    public enum ByteOrder : byte
    {
        Little = 0,
        Big = 1,
    }

    public enum CompressionMethod : byte
    {
        None = 0,
        Deflate = 1,
    }

    /// <summary>
    /// Fin, Mask and Rsv each describe a header bit that is either clear (0) or set (1).
    /// </summary>
    internal enum Fin : byte
    {
        More = 0,
        Final = 1,
    }

    internal enum Mask : byte
    {
        Unmask = 0,
        Mask = 1,
    }

    /// <summary>
    /// The values are the RFC 6455 frame opcodes. Close 8, Ping 9 and Pong 10 have the 0x8 bit set,
    /// which marks control frames.
    /// </summary>
    public enum Opcode : byte
    {
        Cont = 0,
        Text = 1,
        Binary = 2,
        Close = 8,
        Ping = 9,
        Pong = 10,
    }

    internal enum Rsv : byte
    {
        Off = 0,
        On = 1,
    }

    /// <summary>
    /// States run from Connecting 0 to Closed 3 in the order a connection goes through them.
    /// </summary>
    public enum WebSocketState : ushort
    {
        Connecting = 0,
        Open = 1,
        Closing = 2,
        Closed = 3,
    }
}

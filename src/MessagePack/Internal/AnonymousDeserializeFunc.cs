/*
 * Signature of a function that reads a T at offset, given custom formatters and a resolver, and
 * reports readSize.
 */
namespace MessagePack.Internal
{
    internal delegate T AnonymousDeserializeFunc<T>(object[] customFormatters, byte[] bytes, int offset, IFormatterResolver resolver, out int readSize);
}

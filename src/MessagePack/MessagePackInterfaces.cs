/*
 * Contracts for resolving MessagePack formatters and for serialization callbacks, plus a reserved
 * extension code.
 */
using MessagePack.Formatters;

namespace MessagePack
{
    public interface IFormatterResolver
    {
        IMessagePackFormatter<T> GetFormatter<T>();
    }

    public interface IMessagePackSerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class ReservedMessagePackExtensionTypeCode
    {
        /// <summary>
        /// The MessagePack format reserves extension type -1 for timestamps.
        /// </summary>
        public const sbyte DateTime = -1;
    }
}

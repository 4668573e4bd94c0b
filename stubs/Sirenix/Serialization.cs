// Stand-in for Odin Serializer (Sirenix.Serialization): SerializationUtility writes a value as JSON
// bytes and reads it back (public and [SerializeField] fields, lists, dictionaries and nested
// classes), through the engine stand-in's System.Text.Json helper. The format argument is accepted
// and ignored: every format is JSON here. Unreadable bytes throw.
using UnityEngine.Serialization;

namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary
    }

    public static class SerializationUtility
    {
        public static byte[] SerializeValue<T>(T value, DataFormat format) => Json.WriteBytes(value, typeof(T));

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format) => (T)Json.ReadBytes(bytes, typeof(T));
    }
}

// Shared by the JsonUtility and Odin SerializationUtility stand-ins: System.Text.Json over an
// object's serialized fields (public or [SerializeField]; properties left out).
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine.Serialization
{
    internal static class Json
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };

        private static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object || info.Type.IsPrimitive) return;
            info.Properties.Clear();
            for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields are skipped here even when marked [field:
                    // SerializeField], which Unity's serializer writes.
                    if (f.IsNotSerialized || f.Name.Contains('<') || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    if (info.Properties.Any(p => p.Name == f.Name)) continue;
                    var field = f;
                    var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                    p.Get = o => field.GetValue(o);
                    p.Set = (o, v) => field.SetValue(o, v);
                    info.Properties.Add(p);
                }
        }

        public static object Read(string json, Type type) => JsonSerializer.Deserialize(json, type, Options);
        public static string Write(object value) => JsonSerializer.Serialize(value, value.GetType(), Options);
        public static byte[] WriteBytes(object value, Type type) => JsonSerializer.SerializeToUtf8Bytes(value, type, Options);
        public static object ReadBytes(byte[] bytes, Type type) => JsonSerializer.Deserialize(bytes, type, Options);
    }
}

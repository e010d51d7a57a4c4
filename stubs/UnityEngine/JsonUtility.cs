// Stand-in for UnityEngine.JsonUtility (Unity engine): public fields of [Serializable] types, as Unity's serializer sees them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    // Primitives, strings, enums (as ints), lists and arrays of those, nested [Serializable] classes
    // and structs, and the engine's own structs (Vector3, Color ...). Anything else, e.g. DateTime,
    // is skipped, and the top level must be an object.
    public static class JsonUtility
    {
        /// <summary>
        /// Unity's JsonUtility also has ToJson(obj, prettyPrint) and FromJsonOverwrite; this stub
        /// has neither.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            JsonElement root;
            try
            {
                root = JsonDocument.Parse(json).RootElement;
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            return (T)ReadObject(root, typeof(T), 0);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                // Only public fields are taken here, whereas Unity also serializes non-public
                // fields marked [SerializeField].
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType, true))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && IsSerializable(element, false);
            }
            return IsSimple(t)
                || t.IsValueType && t.Namespace == "UnityEngine"
                || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
                    && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object New(Type type)
        {
            return type == typeof(string) ? "" : type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                if (depth < 10 || IsSimple(f.FieldType))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            Type element = ElementType(type);
            if (type == typeof(string))
            {
                w.WriteStringValue((string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum || type.IsPrimitive)
            {
                // A float is widened to double before it is written, so 0.1f comes out as
                // 0.10000000149011612, where Unity writes 0.1.
                double d = Convert.ToDouble(value);
                w.WriteNumberValue(double.IsFinite(d) ? d : 0d);
            }
            else if (element != null)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? new object[0])
                {
                    WriteValue(w, item, element, depth + 1);
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, value ?? New(type), type, depth + 1);
            }
        }

        private static object ReadObject(JsonElement e, Type type, int depth)
        {
            object obj = New(type);
            foreach (FieldInfo f in Fields(type))
            {
                if (depth < 10 && e.TryGetProperty(f.Name, out JsonElement v) && TryRead(v, f.FieldType, depth, out object value))
                {
                    f.SetValue(obj, value);
                }
            }
            return obj;
        }

        // A value of the wrong kind is skipped, leaving the field as constructed.
        private static bool TryRead(JsonElement e, Type type, int depth, out object value)
        {
            value = null;
            Type element = ElementType(type);
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    value = e.GetString();
                    return type == typeof(string);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    value = e.GetBoolean();
                    return type == typeof(bool);
                case JsonValueKind.Number:
                    if (type.IsEnum)
                    {
                        value = Enum.ToObject(type, e.TryGetInt64(out long n) ? n : (long)e.GetDouble());
                        return true;
                    }
                    if (!type.IsPrimitive || type == typeof(bool))
                    {
                        return false;
                    }
                    try
                    {
                        value = e.TryGetInt64(out long l) && type != typeof(float) && type != typeof(double)
                            ? Convert.ChangeType(l, type)
                            : Convert.ChangeType(e.GetDouble(), type);
                        return true;
                    }
                    catch (OverflowException)
                    {
                        return false;
                    }
                case JsonValueKind.Array:
                    if (element == null)
                    {
                        return false;
                    }
                    var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        items.Add(TryRead(item, element, depth + 1, out object read) ? read : New(element));
                    }
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        items.CopyTo(array, 0);
                        value = array;
                    }
                    else
                    {
                        value = items;
                    }
                    return true;
                case JsonValueKind.Object:
                    if (IsSimple(type) || element != null)
                    {
                        return false;
                    }
                    value = ReadObject(e, type, depth + 1);
                    return true;
                default:
                    return false;
            }
        }
    }
}

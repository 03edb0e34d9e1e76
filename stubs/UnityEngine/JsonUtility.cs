// Stand-in for the Unity engine: JsonUtility, by Unity's rules: an object's public and
// [SerializeField] fields (not static, readonly or [NonSerialized]) of plain types, enums (as
// numbers), strings, arrays and List<T> of these, and nested [Serializable] classes and structs.
// A top-level collection has no such fields, so it writes as {} and reads back empty, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Serializes by reflection over System.Text.Json. Fields are taken base class first. A null
    /// nested object or collection writes as a default object or an empty array. Nesting past ten
    /// levels writes {} and reads nothing. When reading, a JSON value of the wrong kind, or one
    /// that is missing, leaves the field's current value in place.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj.GetType().IsPrimitive || obj is string) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsPrimitive || type == typeof(string)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                object obj = New(type);
                ReadObject(doc.RootElement, obj, 0);
                return obj;
            }
        }

        private static object New(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (Supported(f.FieldType)) yield return f;
                }
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray && type.GetArrayRank() == 1) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        private static bool Nested(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && (type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Assembly == typeof(Object).Assembly))
                && !type.IsAbstract && !type.IsGenericTypeDefinition;
        }

        private static bool Supported(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            Type e = ElementType(type);
            if (e != null) return ElementType(e) == null && Supported(e);
            return Nested(type);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type type, object value, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (type == typeof(char)) { w.WriteNumberValue((char)value); return; }
            if (type.IsEnum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (type == typeof(float)) { w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive) { w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); return; }
            Type e = ElementType(type);
            if (e != null)
            {
                w.WriteStartArray();
                if (value != null) foreach (object item in (IEnumerable)value) WriteValue(w, e, item, depth);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, value ?? New(type), depth + 1);
        }

        private static void ReadObject(JsonElement json, object obj, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!json.TryGetProperty(f.Name, out JsonElement v)) continue;
                object current = f.GetValue(obj);
                f.SetValue(obj, ReadValue(v, f.FieldType, current, depth));
            }
        }

        private static object ReadValue(JsonElement v, Type type, object current, int depth)
        {
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : current;
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? v.GetBoolean() : current;
            if (type.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : current;
            if (type.IsPrimitive)
            {
                if (v.ValueKind != JsonValueKind.Number) return current;
                if (type == typeof(char)) return (char)v.GetInt32();
                if (type == typeof(float)) return (float)v.GetDouble();
                if (type == typeof(double)) return v.GetDouble();
                return Convert.ChangeType(decimal.Parse(v.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            Type e = ElementType(type);
            if (e != null)
            {
                if (v.ValueKind != JsonValueKind.Array) return current;
                List<object> items = new List<object>();
                foreach (JsonElement item in v.EnumerateArray()) items.Add(ReadValue(item, e, e.IsValueType ? Activator.CreateInstance(e) : null, depth));
                if (type.IsArray)
                {
                    Array arr = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) return current;
            object obj = current ?? New(type);
            ReadObject(v, obj, depth + 1);
            return obj;
        }
    }
}

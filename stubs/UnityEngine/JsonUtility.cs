// Stand-in for UnityEngine.JsonUtility, written from the game's calls (parsing and writing through Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    // Unity's serializer rules: the public fields and the [SerializeField] private fields (not static, readonly,
    // const or [NonSerialized]) of the object and its base classes; no properties. Field types: primitives, strings,
    // enums (as numbers), Unity structs, [Serializable] classes and structs, and one-level arrays / List<T> of them.
    // Dictionaries and other types are left out. Fields missing from the JSON keep their values.
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_Fields = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            if (obj is Object && !(obj is MonoBehaviour || obj is ScriptableObject))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                w.FloatFormatHandling = FloatFormatHandling.Symbol;
                WriteObject(w, obj, obj.GetType(), 0);
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (type == null)
                throw new ArgumentNullException("type");
            if (type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Create(type);
            ReadObject(ParseObject(json), target, type, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
                return;
            if (objectToOverwrite == null)
                throw new ArgumentNullException("objectToOverwrite");
            if (objectToOverwrite is Object && !(objectToOverwrite is MonoBehaviour || objectToOverwrite is ScriptableObject))
                throw new ArgumentException("Engine types cannot be overwritten from JSON outside of the Editor.");
            ReadObject(ParseObject(json), objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        private static JObject ParseObject(string json)
        {
            JToken token;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    token = JToken.ReadFrom(reader);
                }
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            JObject obj = token as JObject;
            if (obj == null)
                throw new ArgumentException("JSON must represent an object type.");
            return obj;
        }

        // ---- which fields ----

        private static FieldInfo[] SerializedFields(Type type)
        {
            return s_Fields.GetOrAdd(type, t =>
            {
                List<Type> chain = new List<Type>();
                for (Type c = t; c != null && c != typeof(object) && !IsEngineObjectType(c); c = c.BaseType)
                    chain.Insert(0, c);
                List<FieldInfo> fields = new List<FieldInfo>();
                foreach (Type c in chain)
                {
                    foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                            continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                            continue;
                        if (!IsSupported(f.FieldType))
                            continue;
                        fields.RemoveAll(x => x.Name == f.Name);
                        fields.Add(f);
                    }
                }
                return fields.ToArray();
            });
        }

        // The engine's own object classes hold no fields of their own to write.
        private static bool IsEngineObjectType(Type t)
        {
            return t.Assembly == typeof(JsonUtility).Assembly && typeof(Object).IsAssignableFrom(t);
        }

        private static bool IsSimple(Type t)
        {
            return t.IsPrimitive || t == typeof(string) || t.IsEnum;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return t.GetGenericArguments()[0];
            return null;
        }

        private static bool IsSupported(Type t)
        {
            Type element = ElementType(t);
            if (element != null)
                return ElementType(element) == null && IsSupportedSingle(element);
            if (t.IsArray)
                return false;
            return IsSupportedSingle(t);
        }

        private static bool IsSupportedSingle(Type t)
        {
            if (IsSimple(t))
                return true;
            if (t.IsPointer || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || typeof(Object).IsAssignableFrom(t))
                return false;
            if (t.Assembly == typeof(JsonUtility).Assembly && t.IsValueType && t.Namespace == "UnityEngine")
                return true;    // Vector2, Vector3, Color, Rect ...
            string ns = t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System.", StringComparison.Ordinal))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- writing ----

        private static void WriteObject(JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth < MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                w.WriteValue((string)value ?? "");
                return;
            }
            if (type.IsEnum)
            {
                w.WriteValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(char))
            {
                w.WriteValue((int)(char)value);
                return;
            }
            if (type.IsPrimitive)
            {
                w.WriteValue(value);
                return;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                        WriteValue(w, item, element, depth);
                }
                w.WriteEndArray();
                return;
            }
            // A null class is written with its default values: the engine's serializer has no null objects.
            if (value == null)
                value = depth < MaxDepth ? Create(type) : null;
            if (value == null)
            {
                w.WriteStartObject();
                w.WriteEndObject();
                return;
            }
            WriteObject(w, value, type, depth);
        }

        // ---- reading ----

        private static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static void ReadObject(JObject json, object target, Type type, int depth)
        {
            if (depth >= MaxDepth)
                return;
            foreach (FieldInfo f in SerializedFields(type))
            {
                JToken token;
                if (!json.TryGetValue(f.Name, out token))
                {
                    // As Unity's serializer, a list, array or serializable class is never left null.
                    if (f.GetValue(target) == null && !f.FieldType.IsValueType && f.FieldType != typeof(string))
                    {
                        object empty = ElementType(f.FieldType) != null ? ReadValue(new JArray(), f.FieldType, null, depth + 1, out bool made) : Create(f.FieldType);
                        f.SetValue(target, empty);
                        if (ElementType(f.FieldType) == null)
                            ReadObject(new JObject(), empty, f.FieldType, depth + 1);
                    }
                    continue;
                }
                bool ok;
                object value = ReadValue(token, f.FieldType, f.GetValue(target), depth + 1, out ok);
                if (ok)
                    f.SetValue(target, value);
            }
        }

        private static object ReadValue(JToken token, Type type, object existing, int depth, out bool ok)
        {
            ok = false;
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return null;
            try
            {
                if (type == typeof(string))
                {
                    ok = token is JValue;
                    return ok ? Convert.ToString(((JValue)token).Value, CultureInfo.InvariantCulture) : null;
                }
                if (type.IsEnum)
                {
                    JValue v = token as JValue;
                    if (v == null)
                        return null;
                    object result;
                    if (v.Type == JTokenType.String && !IsNumber((string)v.Value))
                        result = Enum.Parse(type, (string)v.Value, true);
                    else
                        result = Enum.ToObject(type, ToNumber(v, Enum.GetUnderlyingType(type)));
                    ok = true;
                    return result;
                }
                if (type.IsPrimitive)
                {
                    JValue v = token as JValue;
                    if (v == null)
                        return null;
                    object result = ToNumber(v, type);
                    ok = true;
                    return result;
                }
                Type element = ElementType(type);
                if (element != null)
                {
                    JArray array = token as JArray;
                    if (array == null)
                        return null;
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (JToken item in array)
                    {
                        bool itemOk;
                        object value = ReadValue(item, element, null, depth, out itemOk);
                        list.Add(itemOk ? value : DefaultOf(element));
                    }
                    if (type.IsArray)
                    {
                        Array result = Array.CreateInstance(element, list.Count);
                        list.CopyTo(result, 0);
                        ok = true;
                        return result;
                    }
                    ok = true;
                    return list;
                }
                JObject obj = token as JObject;
                if (obj == null)
                    return null;
                object target = existing ?? Create(type);
                ReadObject(obj, target, type, depth);
                ok = true;
                return target;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
            {
                ok = false;
                return null;
            }
        }

        private static object DefaultOf(Type t)
        {
            if (t == typeof(string))
                return "";
            return t.IsValueType ? Activator.CreateInstance(t) : Create(t);
        }

        private static bool IsNumber(string s)
        {
            double d;
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }

        private static object ToNumber(JValue v, Type type)
        {
            object raw = v.Value;
            if (type == typeof(bool))
            {
                if (raw is bool)
                    return raw;
                if (raw is string)
                    return bool.Parse((string)raw);
                return Convert.ToDouble(raw, CultureInfo.InvariantCulture) != 0.0;
            }
            if (raw is bool)
                raw = (bool)raw ? 1 : 0;
            if (type == typeof(float) || type == typeof(double))
                return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            if (type == typeof(char))
            {
                string s = raw as string;
                return s != null && s.Length == 1 ? s[0] : (char)Convert.ToInt32(raw, CultureInfo.InvariantCulture);
            }
            // Whole-number fields take the whole part of a fractional number.
            if (raw is double || raw is float || raw is decimal || raw is string)
            {
                decimal d = raw is string
                    ? decimal.Parse((string)raw, NumberStyles.Float, CultureInfo.InvariantCulture)
                    : Convert.ToDecimal(raw, CultureInfo.InvariantCulture);
                return Convert.ChangeType(decimal.Truncate(d), type, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }
    }
}

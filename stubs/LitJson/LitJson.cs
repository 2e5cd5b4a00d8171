// Stand-in for LitJson (JsonMapper, JsonData, JsonWriter): the JSON text is read and written by Newtonsoft.Json,
// and the mapping to and from objects follows LitJson's rules: public fields and public properties by their exact
// (case-sensitive) names, keys the type lacks are skipped, absent keys leave the initializer's value, JSON ints are
// int (long when too big), JSON reals are double, and a value of another type goes through the registered importers
// (then LitJson's base importers, enums and implicit operators) or fails with a JsonException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    public class JsonException : ApplicationException
    {
        public JsonException(string message) : base(message) { }
        public JsonException(string message, Exception inner) : base(message, inner) { }
    }

    public static class JsonMapper
    {
        /// <summary>
        /// Real LitJson's JsonMapper also offers UnregisterImporters, UnregisterExporters and
        /// ToObject overloads taking a TextReader or a JsonReader. This stub has none of them, so
        /// importers and exporters registered here stay for the whole run.
        /// </summary>
        static readonly Dictionary<(Type, Type), Func<object, object>> importers = new Dictionary<(Type, Type), Func<object, object>>();
        static readonly Dictionary<(Type, Type), Func<object, object>> baseImporters = new Dictionary<(Type, Type), Func<object, object>>
        {
            { (typeof(int), typeof(byte)), v => Convert.ToByte((int)v) },
            { (typeof(int), typeof(sbyte)), v => Convert.ToSByte((int)v) },
            { (typeof(int), typeof(short)), v => Convert.ToInt16((int)v) },
            { (typeof(int), typeof(ushort)), v => Convert.ToUInt16((int)v) },
            { (typeof(int), typeof(uint)), v => Convert.ToUInt32((int)v) },
            { (typeof(int), typeof(ulong)), v => Convert.ToUInt64((int)v) },
            { (typeof(int), typeof(float)), v => Convert.ToSingle((int)v) },
            { (typeof(int), typeof(double)), v => Convert.ToDouble((int)v) },
            { (typeof(int), typeof(decimal)), v => Convert.ToDecimal((int)v) },
            { (typeof(double), typeof(decimal)), v => Convert.ToDecimal((double)v) },
            { (typeof(long), typeof(uint)), v => Convert.ToUInt32((long)v) },
            { (typeof(string), typeof(char)), v => Convert.ToChar((string)v) },
            { (typeof(string), typeof(DateTime)), v => Convert.ToDateTime((string)v, DateTimeFormatInfo.InvariantInfo) },
        };
        static readonly Dictionary<Type, Action<object, JsonWriter>> exporters = new Dictionary<Type, Action<object, JsonWriter>>();

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            importers[(typeof(TJson), typeof(TValue))] = v => importer((TJson)v);
        }

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            exporters[typeof(T)] = (o, w) => exporter((T)o, w);
        }

        // ---- reading ----

        public static T ToObject<T>(string json) { return (T)ReadValue(typeof(T), Parse(json)); }

        public static JsonData ToObject(string json)
        {
            JToken token = Parse(json);
            return token == null || token.Type == JTokenType.Null ? null : new JsonData(token);
        }

        static JToken Parse(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            if (json.Trim().Length == 0) return null;
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                {
                    JToken token = JToken.ReadFrom(reader, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore, DuplicatePropertyNameHandling = DuplicatePropertyNameHandling.Replace });
                    return token;
                }
            }
            catch (JsonReaderException e) { throw new JsonException("Invalid JSON text: " + e.Message, e); }
        }

        /// <summary>The value LitJson's reader hands out for a JSON scalar: int, long, double, string or bool.</summary>
        internal static object Scalar(JToken token)
        {
            JValue v = (JValue)token;
            switch (token.Type)
            {
                case JTokenType.Integer:
                    if (v.Value is long l) return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    if (v.Value is int i) return i;
                    return Convert.ToUInt64(v.Value, CultureInfo.InvariantCulture);
                case JTokenType.Float: return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean: return (bool)v.Value;
                default: return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        static object ReadValue(Type instType, JToken token)
        {
            if (token == null) return null;
            Type underlying = Nullable.GetUnderlyingType(instType);
            Type valueType = underlying ?? instType;
            if (token.Type == JTokenType.Null)
            {
                if (!instType.IsValueType || underlying != null) return null;
                throw new JsonException("Can't assign null to an instance of type " + instType);
            }
            if (token is JValue)
            {
                object value = Scalar(token);
                Type jsonType = value.GetType();
                if (valueType.IsAssignableFrom(jsonType)) return value;
                if (importers.TryGetValue((jsonType, valueType), out Func<object, object> imp)) return imp(value);
                if (baseImporters.TryGetValue((jsonType, valueType), out imp)) return imp(value);
                if (valueType.IsEnum) return Enum.ToObject(valueType, value);
                MethodInfo op = valueType.GetMethod("op_Implicit", new[] { jsonType });
                if (op != null) return op.Invoke(null, new[] { value });
                throw new JsonException(string.Format("Can't assign value '{0}' (type {1}) to type {2}", value, jsonType, instType));
            }
            if (valueType == typeof(JsonData)) return new JsonData(token);
            if (token is JArray array)
            {
                Type elemType;
                IList list;
                if (instType.IsArray) { elemType = instType.GetElementType(); list = new ArrayList(); }
                else if (typeof(IList).IsAssignableFrom(instType) && !instType.IsAbstract)
                {
                    list = (IList)Activator.CreateInstance(instType);
                    PropertyInfo item = instType.GetProperty("Item", new[] { typeof(int) });
                    elemType = item != null ? item.PropertyType : typeof(object);
                }
                else throw new JsonException("Type " + instType + " can't act as an array");
                foreach (JToken t in array) list.Add(ReadValue(elemType, t));
                if (!instType.IsArray) return list;
                Array result = Array.CreateInstance(elemType, list.Count);
                list.CopyTo(result, 0);
                return result;
            }
            JObject obj = (JObject)token;
            object instance = Activator.CreateInstance(valueType);
            IDictionary dict = instance as IDictionary;
            Type dictValueType = typeof(object);
            if (dict != null)
            {
                PropertyInfo item = valueType.GetProperty("Item", new[] { typeof(string) });
                if (item != null) dictValueType = item.PropertyType;
            }
            foreach (JProperty p in obj.Properties())
            {
                MemberInfo member = Member(valueType, p.Name);
                if (member is FieldInfo f) f.SetValue(instance, ReadValue(f.FieldType, p.Value));
                else if (member is PropertyInfo pi) { object v = ReadValue(pi.PropertyType, p.Value); if (pi.CanWrite) pi.SetValue(instance, v, null); }
                else if (dict != null) dict.Add(p.Name, ReadValue(dictValueType, p.Value));
            }
            return instance;
        }

        /// <summary>The public field or property (not an indexer) of that exact name, as LitJson's type metadata holds it.</summary>
        static MemberInfo Member(Type type, string name)
        {
            foreach (PropertyInfo p in type.GetProperties())
                if (p.Name == name && p.Name != "Item" && p.GetIndexParameters().Length == 0) return p;
            return type.GetField(name);
        }

        // ---- writing ----

        public static string ToJson(object obj)
        {
            JsonWriter writer = new JsonWriter();
            WriteValue(obj, writer, 0);
            return writer.ToString();
        }

        static void WriteValue(object obj, JsonWriter writer, int depth)
        {
            if (depth > 100) throw new JsonException("Max allowed object depth reached while trying to export from type " + obj.GetType());
            JsonTextWriter w = writer.writer;
            switch (obj)
            {
                case null: w.WriteNull(); return;
                case JsonData d: d.token.WriteTo(w); return;
                case string s: writer.Write(s); return;
                case double d: writer.Write(d); return;
                case int i: writer.Write(i); return;
                case bool b: writer.Write(b); return;
                case long l: writer.Write(l); return;
                case Array a: w.WriteStartArray(); foreach (object e in a) WriteValue(e, writer, depth + 1); w.WriteEndArray(); return;
                case IList list: w.WriteStartArray(); foreach (object e in list) WriteValue(e, writer, depth + 1); w.WriteEndArray(); return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry e in dict)
                    {
                        w.WritePropertyName(e.Key as string ?? Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                        WriteValue(e.Value, writer, depth + 1);
                    }
                    w.WriteEndObject();
                    return;
            }
            Type type = obj.GetType();
            if (exporters.TryGetValue(type, out Action<object, JsonWriter> exporter)) { exporter(obj, writer); return; }
            switch (obj)
            {
                case byte or sbyte or short or ushort: writer.Write(Convert.ToInt32(obj)); return;
                case uint or ulong: writer.Write(Convert.ToUInt64(obj)); return;
                case decimal m: writer.Write(m); return;
                case char c: writer.Write(c.ToString()); return;
                case DateTime dt: writer.Write(Convert.ToString(dt, DateTimeFormatInfo.InvariantInfo)); return;
                case Enum:
                    Type u = Enum.GetUnderlyingType(type);
                    if (u == typeof(long) || u == typeof(uint) || u == typeof(ulong)) writer.Write(Convert.ToUInt64(obj)); else writer.Write(Convert.ToInt32(obj));
                    return;
            }
            // an object: its readable public properties, then its public fields (a float with no exporter lands here, as in LitJson)
            w.WriteStartObject();
            foreach (PropertyInfo p in type.GetProperties())
            {
                if (p.Name == "Item" || p.GetIndexParameters().Length > 0 || !p.CanRead) continue;
                w.WritePropertyName(p.Name);
                WriteValue(p.GetValue(obj, null), writer, depth + 1);
            }
            foreach (FieldInfo f in type.GetFields())
            {
                w.WritePropertyName(f.Name);
                WriteValue(f.GetValue(obj), writer, depth + 1);
            }
            w.WriteEndObject();
        }
    }

    /// <summary>LitJson's writer, on a Newtonsoft JsonTextWriter: compact output, non-ASCII as \uXXXX.</summary>
    public class JsonWriter
    {
        readonly StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
        internal readonly JsonTextWriter writer;

        public JsonWriter()
        {
            writer = new JsonTextWriter(text) { Formatting = Formatting.None, StringEscapeHandling = StringEscapeHandling.EscapeNonAscii, FloatFormatHandling = FloatFormatHandling.Symbol };
        }

        /// <summary>
        /// Unlike LitJson's JsonWriter, which also has WriteObjectStart, WriteArrayStart,
        /// WritePropertyName, a PrettyPrint option and constructors taking a StringBuilder or
        /// TextWriter, this one offers only these Write overloads and builds its own string. A
        /// registered exporter therefore cannot write an object or array.
        /// </summary>
        public void Write(bool value) { writer.WriteValue(value); }
        public void Write(decimal value) { writer.WriteValue(value); }
        public void Write(double value) { writer.WriteValue(value); }
        public void Write(int value) { writer.WriteValue(value); }
        public void Write(long value) { writer.WriteValue(value); }
        public void Write(string value) { if (value == null) writer.WriteNull(); else writer.WriteValue(value); }
        public void Write(ulong value) { writer.WriteValue(value); }

        public override string ToString() { writer.Flush(); return text.ToString(); }
    }

    /// <summary>A JSON value read by JsonMapper.ToObject(string): an object's members by key, a scalar as text.</summary>
    public class JsonData
    {
        /// <summary>
        /// Real LitJson's JsonData also indexes arrays by int, reports Count and the value's kind,
        /// and converts by explicit casts to string, int, long, double and bool. This stub reads
        /// only an object's members by key, and a scalar only through ToString.
        /// </summary>
        internal readonly JToken token;

        internal JsonData(JToken token) { this.token = token; }

        static JsonData Wrap(JToken t) { return t == null || t.Type == JTokenType.Null ? null : new JsonData(t); }

        /// <summary>An object's member; a key the object lacks throws KeyNotFoundException, as LitJson's does.</summary>
        public JsonData this[string key]
        {
            get
            {
                if (!(token is JObject o)) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                if (!o.TryGetValue(key, out JToken v)) throw new KeyNotFoundException("The given key '" + key + "' was not present in the dictionary.");
                return Wrap(v);
            }
        }

        public override string ToString()
        {
            switch (token.Type)
            {
                case JTokenType.Object: return "JsonData object";
                case JTokenType.Array: return "JsonData array";
                default: return Convert.ToString(JsonMapper.Scalar(token), CultureInfo.InvariantCulture);
            }
        }
    }
}

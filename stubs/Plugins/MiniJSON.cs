// Stand-in for the MiniJSON library (plus the project's Int32/Single helpers); parsing and writing go through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long, other numbers double.</summary>
        public static object Deserialize(string json)
        {
            // A null string throws here, unlike MiniJSON, whose Deserialize returns null for it;
            // malformed text also throws a JsonException.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement);
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
            {
                Write(writer, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case Enum en: w.WriteStringValue(en.ToString()); break;
                case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: w.WriteRawValue(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(entry.Key.ToString());
                        Write(w, entry.Value);
                    }
                    w.WriteEndObject();
                    break;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list)
                        Write(w, item);
                    w.WriteEndArray();
                    break;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture)); break;
                default: w.WriteStringValue(value.ToString()); break;
            }
        }

        /// <summary>A parsed number (long or double) as int.</summary>
        public static int Int32(object obj)
        {
            return Convert.ToInt32(obj, CultureInfo.InvariantCulture);
        }

        /// <summary>A parsed number (long or double) as float.</summary>
        public static float Single(object obj)
        {
            return Convert.ToSingle(obj, CultureInfo.InvariantCulture);
        }
    }
}

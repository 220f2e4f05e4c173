// Stand-in for the Unity engine: Resources.Load of the game's data files (Assets/Resources/<name>.json or .txt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Text assets are looked up only as <path>.txt here, while Unity also loads text
            // assets from .json, .bytes, .csv, .xml and other text extensions.
            if (typeof(T) == typeof(TextAsset))
            {
                string text = Find(path + ".txt");
                return text == null ? null : (T)(Object)new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) };
            }
            string json = Find(path + ".json");
            // Every type other than TextAsset and ScriptableObject types gives null here, while
            // Unity also loads prefabs, sprites, audio clips and other assets by path.
            if (json == null || !typeof(ScriptableObject).IsAssignableFrom(typeof(T))) return null;
            using (var doc = JsonDocument.Parse(File.ReadAllText(json)))
            {
                var so = (T)Read(doc.RootElement, typeof(T));
                so.name = Path.GetFileName(path);
                return so;
            }
        }

        static string Find(string file)
        {
            foreach (var dir in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                string p = Path.Combine(dir, "Assets", "Resources", file);
                if (File.Exists(p)) return p;
            }
            return null;
        }

        static void Fill(object target, JsonElement json)
        {
            foreach (var f in Cloner.SerializedFields(target.GetType()))
                if (json.TryGetProperty(f.Name, out var v))
                    f.SetValue(target, Read(v, f.FieldType));
        }

        static object Read(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t == typeof(Sprite)) return new Sprite(v.GetString());
            if (t == typeof(AudioClip))
            {
                var clip = new AudioClip { len = v.TryGetProperty("length", out var l) ? l.GetSingle() : 0f };
                clip.name = v.TryGetProperty("name", out var n) ? n.GetString() : "";
                return clip;
            }
            if (t == typeof(AnimationCurve))
            {
                var keys = new List<Keyframe>();
                if (v.TryGetProperty("keys", out var ks))
                    foreach (var k in ks.EnumerateArray())
                        keys.Add(new Keyframe(k.GetProperty("time").GetSingle(), k.GetProperty("value").GetSingle()));
                return new AnimationCurve(keys.ToArray());
            }
            if (t.IsArray)
            {
                var a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                int i = 0;
                foreach (var e in v.EnumerateArray()) a.SetValue(Read(e, t.GetElementType()), i++);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in v.EnumerateArray()) list.Add(Read(e, t.GetGenericArguments()[0]));
                return list;
            }
            object o;
            if (typeof(ScriptableObject).IsAssignableFrom(t)) o = ScriptableObject.CreateInstance(t);
            else if (!typeof(Object).IsAssignableFrom(t) && Cloner.SerializableType(t)) o = RuntimeHelpers.GetUninitializedObject(t);
            else return null;
            Fill(o, v);
            return o;
        }
    }
}

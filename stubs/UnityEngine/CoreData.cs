// Stand-in for the Unity engine (not Unity's code): Resources (host-registered assets), PlayerPrefs (memory + key=value file), Debug (stderr).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> entries = new List<KeyValuePair<string, Object>>();

        internal static void Register(string path, Object asset)
        {
            path = Norm(path);
            entries.RemoveAll(e => e.Key == path && e.Value.GetType() == asset.GetType());
            entries.Add(new KeyValuePair<string, Object>(path, asset));
        }

        internal static void Clear() => entries.Clear();

        public static T Load<T>(string path) where T : Object
        {
            path = Norm(path);
            foreach (KeyValuePair<string, Object> e in entries)
                if (e.Key == path && e.Value is T t && !t.m_Destroyed) return t;
            return null;
        }

        public static Object Load(string path) => Load<Object>(path);

        // Everything at the path or in the folder below it, in registration order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            path = Norm(path);
            var found = new List<T>();
            foreach (KeyValuePair<string, Object> e in entries)
                if ((path.Length == 0 || e.Key == path || e.Key.StartsWith(path + "/")) && e.Value is T t && !t.m_Destroyed) found.Add(t);
            return found.ToArray();
        }

        public static Object[] LoadAll(string path) => LoadAll<Object>(path);

        static string Norm(string path) => (path ?? "").Trim('/');
    }

    // Lines `key=i:5`, `key=f:0.5`, `key=s:text` (invariant culture); `\` escapes `\`, `=` and line breaks.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        internal static string File
        {
            get => file;
            set
            {
                file = value;
                if (file == null || !System.IO.File.Exists(file)) return;
                values.Clear();
                foreach (string line in System.IO.File.ReadAllLines(file)) ParseLine(line);
            }
        }

        internal static void Clear()
        {
            values.Clear();
            file = null;
        }

        /// <summary>
        /// Each set writes the whole file at once through Save when a file is set, and so do
        /// DeleteKey and DeleteAll below. Unity keeps changes in memory and writes them to disk on
        /// Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static void DeleteKey(string key)
        {
            if (values.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        public static void Save()
        {
            if (file == null) return;
            var keys = new List<string>(values.Keys);
            keys.Sort(StringComparer.Ordinal);
            var text = new StringBuilder();
            foreach (string key in keys)
            {
                object v = values[key];
                string typed = v is int i ? "i:" + i.ToString(CultureInfo.InvariantCulture)
                    : v is float f ? "f:" + f.ToString("R", CultureInfo.InvariantCulture)
                    : "s:" + v;
                text.Append(Escape(key)).Append('=').Append(Escape(typed)).Append('\n');
            }
            try { System.IO.File.WriteAllText(file, text.ToString()); }
            catch (Exception e) { Debug.LogError($"PlayerPrefs could not be saved to '{file}': {e.Message}"); }
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        static string Escape(string s) =>
            s.Replace("\\", "\\\\").Replace("=", "\\=").Replace("\n", "\\n").Replace("\r", "\\r");

        // Untyped values (a hand-edited file) read as int, then float, then string.
        static void ParseLine(string line)
        {
            var key = new StringBuilder();
            var value = new StringBuilder();
            StringBuilder into = key;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (ch == '\\' && i + 1 < line.Length)
                {
                    char next = line[++i];
                    into.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else if (ch == '=' && into == key) into = value;
                else into.Append(ch);
            }
            if (into == key || key.Length == 0) return;
            string v = value.ToString();
            if (v.StartsWith("i:") && int.TryParse(v.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out int iv)) values[key.ToString()] = iv;
            else if (v.StartsWith("f:") && float.TryParse(v.Substring(2), NumberStyles.Float, CultureInfo.InvariantCulture, out float fv)) values[key.ToString()] = fv;
            else if (v.StartsWith("s:")) values[key.ToString()] = v.Substring(2);
            else if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out iv)) values[key.ToString()] = iv;
            else if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out fv)) values[key.ToString()] = fv;
            else values[key.ToString()] = v;
        }
    }

    // Everything goes to standard error; warnings and errors (script exceptions too, with their stack) are marked.
    public static class Debug
    {
        public static void Log(object message) => Write(Text(message));
        /// <summary>
        /// The context object is dropped here, and the LogWarning, LogError and LogException
        /// overloads drop it too. Unity uses it to point the editor console at that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write("[Warning] " + Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write("[Error] " + Text(message));
        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception)
        {
            var lines = new List<string> { $"[Error] {exception.GetType().Name}: {exception.Message}" };
            foreach (string line in (exception.StackTrace ?? "").Split('\n'))
                if (line.Length > 0 && !line.TrimStart().StartsWith("at System.Reflection.")) lines.Add(line.TrimEnd('\r'));
            Write(string.Join("\n", lines));
        }

        public static void LogException(Exception exception, Object context) => LogException(exception);

        static string Text(object message) => message == null ? "Null" : message.ToString();
        static void Write(string text) => Console.Error.WriteLine(text);
    }
}

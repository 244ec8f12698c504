// Stand-in for the game engine: time, application, touch input, saved preferences and debug drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
    }

    public enum SystemLanguage
    {
        English,
        Russian
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// This reads only the LANG environment variable: a value starting with ru gives Russian,
        /// and anything else gives English. Unity asks the operating system instead and knows many
        /// more languages.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ru") ? SystemLanguage.Russian : SystemLanguage.English;

        public static void Quit()
        {
            PlayerPrefs.Save();
            Host.quit = true;
        }
    }

    public enum TouchPhase
    {
        Began
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        private static bool touched;
        internal static bool touchOnButton;

        public static int touchCount => touched ? 1 : 0;

        public static Touch GetTouch(int index) => new Touch { phase = TouchPhase.Began };

        // A touch also counts as the left mouse button, as on a phone.
        public static bool GetMouseButtonDown(int button) => touched && button == 0;

        // Stand-in only: a touch that begins in the next frame, on a button or on the play area.
        public static void Inject(bool onButton)
        {
            touched = true;
            touchOnButton = onButton;
        }

        internal static void Clear() { touched = touchOnButton = false; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? "playerprefs.txt" : path;
            }
        }

        private static Dictionary<string, object> Values => values ??= Load();

        internal static Dictionary<string, object> Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return values;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split('\t', 3);
                if (parts.Length < 3) continue;
                values[parts[0]] = parts[1] switch
                {
                    "int" => int.Parse(parts[2], CultureInfo.InvariantCulture),
                    "float" => float.Parse(parts[2], CultureInfo.InvariantCulture),
                    _ => parts[2]
                };
            }
            return values;
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                var type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                lines.Add(pair.Key + "\t" + type + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void SetFloat(string key, float value) { Values[key] = value; }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;

        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) && v is float f ? f : 0;

        public static string GetString(string key) => Values.TryGetValue(key, out var v) && v is string s ? s : "";
    }

    public static class Debug
    {
        /// <summary>
        /// This draws nothing; in Unity the ray shows in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

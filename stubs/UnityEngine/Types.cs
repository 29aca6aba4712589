/*
 * Stand-in for Unity's value types and static services, written for this project: vectors, Rect,
 * Color, Mathf, Random, Time, Input, Screen (a fixed 350 x 500 screen), Debug, PlayerPrefs saved to
 * a plain text file, Resources (PNG files under the app's Resources folder), Sprite, Texture2D and
 * AudioSource (a device: Play does nothing). Only the members called here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one => new Vector2(1, 1);

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        /// <summary>
        /// Prints the floats in full in the invariant culture, unlike Unity, whose Vector2.ToString
        /// rounds each to a fixed few decimals.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"({x}, {y})");
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Rect {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 size => new Vector2(width, height);

        public bool Overlaps(Rect other) =>
            other.x < x + width && x < other.x + other.width && other.y < y + height && y < other.y + other.height;
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0, 0, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color cyan => new Color(0, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color green => new Color(0, 1, 0);
        public static Color magenta => new Color(1, 0, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
    }

    public static class Mathf {
        public static float Round(float f) => (float)Math.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Screen {
        public static int width => 350;
        public static int height => 500;
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// Values live in memory; the file is read on first use and written by Save, a line a key.
    /// </summary>
    public static class PlayerPrefs {
        static string path;
        static Dictionary<string, object> values;

        internal static void Reset(string filePath) {
            path = filePath;
            values = null;
        }

        static Dictionary<string, object> Values {
            get {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(path)) {
                    foreach (var fields in File.ReadAllLines(path).Select(line => line.Split('\t'))) {
                        values[fields[0]] = fields[1] == "int" ? (object)int.Parse(fields[2], CultureInfo.InvariantCulture) : float.Parse(fields[2], CultureInfo.InvariantCulture);
                    }
                }
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;

        /// <summary>
        /// Values reach the file only when Save is called, unlike Unity, which also writes
        /// PlayerPrefs on its own when the application quits.
        /// </summary>
        public static void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, Values.Select(kv => FormattableString.Invariant($"{kv.Key}\t{(kv.Value is int ? "int" : "float")}\t{kv.Value}")));
        }
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public static class Resources {
        /// <summary>One object per PNG in Resources/path under the app's folder, named after the file.</summary>
        public static T[] LoadAll<T>(string path) where T : Object, new() {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class AudioSource : Component {
        public void Play() { }
    }
}

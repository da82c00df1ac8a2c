// Stand-in for the Unity engine: application, logging, saved settings, JSON, curves, textures,
// sprites, audio and the script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The folder saved data lives in; the DUNGEONS_OF_LOOT_DATA variable points it elsewhere.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("DUNGEONS_OF_LOOT_DATA")
                           ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DungeonsOfLoot", "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3);

        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[log] {message}");
    }

    /// <summary>Key and value pairs kept in a file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string _file;
        static Dictionary<string, string> _values;

        static Dictionary<string, string> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (file != _file)
                {
                    _file = file;
                    _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        /// <summary>
        /// Every set rewrites the whole file at once, while Unity keeps changes in memory and
        /// writes them on quit or on PlayerPrefs.Save.
        /// </summary>
        static void Set(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(_file, JsonSerializer.Serialize(_values));
        }

        /// <summary>
        /// This also reads a value saved by SetFloat, so 2.7 gives 2, where Unity returns the
        /// default for a key stored as another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? (int)float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public fields and public properties and skips private
        /// [SerializeField] fields. Unity's JsonUtility writes those private fields and no
        /// properties.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), _options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Evaluates linearly between keys and holds the end values outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys.OrderBy(k => k.time).ToArray();

        /// <summary>
        /// Keys are joined by straight lines here, while Unity blends them by their tangents, so
        /// values between keys differ.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var from = keys[i - 1];
                    var to = keys[i];
                    return from.value + (to.value - from.value) * (time - from.time) / (to.time - from.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class Texture2D : Object
    {
        readonly Color[,] _pixels;

        public Texture2D(int width, int height)
        {
            _pixels = new Color[width, height];
        }

        public int width => _pixels.GetLength(0);
        public int height => _pixels.GetLength(1);

        /// <summary>x runs from the left, y up from the bottom of the image.</summary>
        public Color GetPixel(int x, int y) => _pixels[x, y];
        public void SetPixel(int x, int y, Color color) => _pixels[x, y] = color;
        public void Apply()
        {
        }
    }

    /// <summary>A named placeholder: the stand-in draws nothing.</summary>
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : MonoBehaviour
    {
        /// <summary>Stand-in only: the names of the clips played, in order, for the host to report.</summary>
        public static readonly List<string> Played = new List<string>();

        public void PlayOneShot(AudioClip clip) => Played.Add(clip?.name);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}

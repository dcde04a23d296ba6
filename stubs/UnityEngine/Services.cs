// Stand-in for the Unity engine's services (Time, Debug, Input, Application, PlayerPrefs, Random,
// JsonUtility, Screen, WWW and their enums). Not the real engine: plain versions that the host
// feeds (Input.Feed*, stand-in-only) and that keep PlayerPrefs in a text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return Engine.DeltaTime; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public enum KeyCode { None = 0, Space = 32, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static bool mouseDown, mouseHeld, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Always empty, whatever the host feeds.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }

        /// <summary>Stand-in only: the key counts as pressed during the next frame.</summary>
        public static void FeedKeyDown(KeyCode key) { keysDown.Add(key); }

        /// <summary>Stand-in only: the mouse state for the next frame.</summary>
        public static void FeedMouse(Vector3 position, bool down, bool held, bool up)
        {
            mousePosition = position;
            mouseDown = down;
            mouseHeld = held;
            mouseUp = up;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = mouseHeld = mouseUp = false;
        }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 is modelled; any other button reads false here and in the next two
        /// methods.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese,
        Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak,
        Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional,
        Unknown
    }

    public static class Application
    {
        /// <summary>The language of the current UI culture (LANG=ru_RU.UTF-8 gives Russian).</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                string english = language.Length == 2 ? new CultureInfo(language).EnglishName : string.Empty;
                // A language is recognised only when its English culture name equals a member name
                // exactly; nb gives "Norwegian Bokmål" and so Unknown.
                return Enum.TryParse(english, out SystemLanguage result) ? result : SystemLanguage.Unknown;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void Quit() { Engine.QuitRequested = true; }

        /// <summary>
        /// Only prints the address; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Starts at 0 and changes nothing, whereas Unity's default is SleepTimeout.SystemSetting.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Kept in a text file (PLAYERPREFS, default PlayerPrefs.txt), written on every change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt"; } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath).Where(l => l.Contains('=')))
                        {
                            values[Uri.UnescapeDataString(line.Substring(0, line.IndexOf('=')))] = Uri.UnescapeDataString(line.Substring(line.IndexOf('=') + 1));
                        }
                    }
                }
                return values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            // Written to disk on every change, while Unity saves on PlayerPrefs.Save or at quit.
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            values = new Dictionary<string, string>();
            File.WriteAllText(FilePath, string.Empty);
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed) { generator = new System.Random(seed); }
        /// <summary>
        /// NextDouble never gives 1, though Unity's value can be 1.
        /// </summary>
        public static float value { get { return (float)generator.NextDouble(); } }
        public static int Range(int minInclusive, int maxExclusive) { return minInclusive >= maxExclusive ? minInclusive : generator.Next(minInclusive, maxExclusive); }
        /// <summary>
        /// The upper bound is never returned, unlike Unity, where it is inclusive.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive); }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Public properties are filled too, but private fields marked SerializeField are not, the
        /// reverse of Unity's JsonUtility.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>Reads file:// addresses only; this machine has no network.</summary>
    public class WWW
    {
        public readonly string error;
        public readonly byte[] bytes = new byte[0];

        public WWW(string url)
        {
            var uri = new Uri(url);
            // The file is read whole before the constructor returns, while Unity's WWW loads in
            // the background.
            if (uri.IsFile && File.Exists(uri.LocalPath)) bytes = File.ReadAllBytes(uri.LocalPath);
            else error = "cannot load " + url;
        }
    }
}

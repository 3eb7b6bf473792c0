// Stand-in for the game engine's value types and services (UnityEngine): transforms, math, time,
// input, application, resources, audio and downloads. No rendering, no sound is made.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var was = gameObject.activeInHierarchy;
            if (parent != null) parent.children.Remove(this);
            else Scene.Roots.Remove(gameObject);
            parent = p;
            if (p != null) p.children.Add(this);
            else if (gameObject.inScene) Scene.Roots.Add(gameObject);
            var now = gameObject.activeInHierarchy;
            if (!was && now) Scene.Enable(gameObject);
            else if (was && !now) Scene.Disable(gameObject);
        }

        public void SetAsLastSibling() { Move(int.MaxValue); }
        public void SetAsFirstSibling() { Move(0); }

        private void Move(int index)
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
        public static float Clamp01(float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();
        public static void InitState(int seed) { _random = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, OSXPlayer, WebGLPlayer, TizenPlayer }

    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Russian, ChineseSimplified, ChineseTraditional }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isEditor { get { return false; } }
        public static string identifier { get { return "org.example.lanebattle"; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "data");
        /// <summary> Set once the game asked to quit; the host ends then. </summary>
        public static bool quitRequested { get; set; }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        internal static KeyCode keyUp;
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && keyUp == key; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }

        /// <summary> Reads the size from a PNG's header; null when the bytes are no PNG. </summary>
        internal static Texture2D FromPng(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return null;
            return new Texture2D { width = BigEndian(data, 16), height = BigEndian(data, 20) };
        }

        private static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary> Reads the length from a WAV's header: data bytes over bytes per second. </summary>
        internal static AudioClip FromWav(byte[] d, string name)
        {
            int byteRate = BitConverter.ToInt32(d, 28), dataSize = 0;
            for (var i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
                if (d[i] == 'd' && d[i + 1] == 'a' && d[i + 2] == 't' && d[i + 3] == 'a')
                {
                    dataSize = BitConverter.ToInt32(d, i + 4);
                    break;
                }
            return new AudioClip { name = name, length = byteRate > 0 ? (float)dataSize / byteRate : 0 };
        }
    }

    public class AnimationClip : Object { }

    public class Animation : Behaviour
    {
        public bool Play() { return true; }
        public bool Play(string clip) { return true; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        private bool _playing;
        private float _startTime, _playedBeforePause;

        /// <summary> Playing from Play until Stop or Pause, or until a clip that does not loop has run its length. </summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing) return false;
                if (loop || clip == null) return true;
                return Time.time - _startTime + _playedBeforePause < clip.length;
            }
        }

        public void Play() { PlayDelayed(0); }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _playedBeforePause = 0;
            _startTime = Time.time + delay;
        }

        public void Stop() { _playing = false; }

        public void Pause()
        {
            if (!_playing) return;
            _playedBeforePause += Time.time - _startTime;
            _playing = false;
        }

        public void UnPause()
        {
            if (_playing) return;
            _playing = true;
            _startTime = Time.time;
        }
    }

    /// <summary>
    /// A real HTTP GET. It is made at once, so a coroutine that yields it resumes in the next frame and
    /// runs faster than real time stay repeatable.
    /// </summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public WWW(string url)
        {
            try
            {
                using (var response = _client.Send(new HttpRequestMessage(HttpMethod.Get, new Uri(url))))
                {
                    response.EnsureSuccessStatusCode();
                    var stream = new MemoryStream();
                    response.Content.ReadAsStream().CopyTo(stream);
                    bytes = stream.ToArray();
                }
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
                bytes = new byte[0];
            }
        }

        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromPng(bytes); } }
        public void Dispose() { bytes = new byte[0]; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load<Object>(path); }

        /// <summary> A view, text, image or sound under Resources/ by its path without extension; null when missing. </summary>
        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).Name + ":" + path;
            if (_cache.TryGetValue(key, out var cached)) return cached as T;
            Object result = null;
            var name = Path.GetFileName(path);
            var file = Path.Combine(Folder, path);
            if (File.Exists(file + ".prefab")) result = View.Parse(File.ReadAllLines(file + ".prefab"), name);
            else if (File.Exists(file + ".json")) result = new TextAsset { name = name, text = File.ReadAllText(file + ".json") };
            else if (File.Exists(file + ".txt")) result = new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
            else if (File.Exists(file + ".wav")) result = AudioClip.FromWav(File.ReadAllBytes(file + ".wav"), name);
            else if (File.Exists(file + ".png"))
            {
                var texture = Texture2D.FromPng(File.ReadAllBytes(file + ".png"));
                texture.name = name;
                result = typeof(T) == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            _cache[key] = result;
            return result as T;
        }
    }
}

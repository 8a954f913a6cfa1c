// A plain stand-in for the Unity engine: math types, application paths, files, textures,
// animation and immediate-mode GUI records. It is not Unity; it lets the game scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector3 r = Vector3.MoveTowards(current, target, maxDistanceDelta);
            return new Vector2(r.x, r.y);
        }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            if (m <= maxDistanceDelta || m == 0f) return target;
            return current + d * (maxDistanceDelta / m);
        }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
        public static Quaternion Euler(float ex, float ey, float ez)
        {
            double r = Math.PI / 360;
            double cx = Math.Cos(ex * r), sx = Math.Sin(ex * r), cy = Math.Cos(ey * r), sy = Math.Sin(ey * r), cz = Math.Cos(ez * r), sz = Math.Sin(ez * r);
            // Unity's order: z, then x, then y.
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
    }

    public static class Random
    {
        static readonly System.Random rnd = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rnd.Next(min, max); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Font : Object { }

    public static class Screen
    {
        public static int width = 960, height = 640;
        public static int sleepTimeout;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Application
    {
        // Under Unity's Mono the runtime supplies GB2312; on .NET the code pages are registered here.
        static Application() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); }

        /// <summary>
        /// This is a settable path under the system temp folder, whereas in Unity the path is
        /// read-only and chosen per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent");
        public static string dataPath { get; set; } = ".";
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        /// <summary>
        /// This is a fixed value, unlike Unity, which reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        /// <summary>At the end of the frame every scene object is destroyed and the registered scene is built.</summary>
        public static void LoadLevel(int index) { Engine.levelToLoad = index; }
    }

    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
            }
            return values;
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value));
        }

        public static string GetString(string key) { return Values().TryGetValue(key, out string v) ? v : ""; }
        /// <summary>
        /// Every change rewrites the key, tab, value file at once. Unity writes only on
        /// PlayerPrefs.Save or when the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values()[key] = value; Save(); }
        public static void DeleteAll() { Values().Clear(); Save(); }
    }

    public static class Resources
    {
        /// <summary>Prefabs are blank here: a GameObject of that name, outside the scene.</summary>
        public static Object Load(string path) { return new GameObject(path, false); }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads the size from a PNG header; the pixels are not needed here.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only data with a PNG signature is accepted, and only its width and height are read.
            // Unity also decodes JPG data and loads the pixels.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class AssetBundle : Object
    {
        public Object mainAsset;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>Reads a local file (a file:/// URL) at once.</summary>
    public class WWW
    {
        public string error;
        public byte[] bytes;
        readonly string path;

        public WWW(string url)
        {
            path = url.StartsWith("file:///") ? url.Substring("file:///".Length) : url;
            if (!File.Exists(path) && File.Exists("/" + path)) path = "/" + path;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e.Message; }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(0, 0);
                t.name = Path.GetFileName(path);
                t.LoadImage(bytes);
                return t;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bytes == null) return null;
                string n = Path.GetFileNameWithoutExtension(path);
                return new AssetBundle { name = n, mainAsset = new GameObject(n, false) };
            }
        }

        public void Dispose() { bytes = null; }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
                return go == null ? null : go.GetComponent<Camera>();
            }
        }

        /// <summary>A plain projection: 50 pixels a unit around the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(Screen.width / 2f + d.x * 50f, Screen.height / 2f + d.y * 50f, d.z);
        }
    }

    public class Collider : Component
    {
        public Bounds bounds;
    }

    public class AudioListener : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPaused;
        public void Pause() { isPaused = true; }
        public void Play() { isPaused = false; }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled = true;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
    }

    public class AnimationState
    {
        public string name;
        public float length = 1f;
        public float speed = 1f;
        internal bool playing;
        internal float startedAt;
    }

    /// <summary>Legacy animation: clips are made on first use, one second long.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string clip]
        {
            get
            {
                if (!states.TryGetValue(clip, out AnimationState s)) states[clip] = s = new AnimationState { name = clip };
                return s;
            }
        }

        /// <summary>
        /// This always returns true, and an unknown clip is created on the spot. Unity returns
        /// false when the animation has no such clip.
        /// </summary>
        public bool Play(string clip)
        {
            foreach (AnimationState s in states.Values) s.playing = false;
            AnimationState st = this[clip];
            st.playing = true;
            st.startedAt = Time.time;
            return true;
        }

        /// <summary>
        /// The switch is instant with no blend, unlike Unity's CrossFade, which fades the clip
        /// weights over time.
        /// </summary>
        public void CrossFade(string clip) { Play(clip); }

        public void Stop() { foreach (AnimationState s in states.Values) s.playing = false; }

        public bool IsPlaying(string clip)
        {
            AnimationState s = this[clip];
            return s.playing && (s.speed == 0 || (Time.time - s.startedAt) * s.speed < s.length);
        }

        public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
    }

    public class GUIContent
    {
        public string text;
        public Texture image;
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public FontStyle fontStyle;
        public int fontSize = 14;
        public Vector2 CalcSize(GUIContent content)
        {
            if (content.image != null) return new Vector2(content.image.width, content.image.height);
            // The size is a rough estimate from character count and font size, not a measurement
            // of a real font as in Unity. For example, ten characters at size 14 give 10 × 14 ×
            // 0.6 = 84 wide and 14 + 4 = 18 high.
            return new Vector2((content.text ?? "").Length * fontSize * 0.6f, fontSize + 4);
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    /// <summary>Immediate-mode GUI: what is drawn this frame is recorded, so the host can show it.</summary>
    public static class GUI
    {
        internal static List<string> labels = new List<string>();
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();

        public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) labels.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, text); }
        /// <summary>
        /// Nothing is drawn or recorded here, unlike Unity, which draws the texture; only labels
        /// reach the record the host reads.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }
}

// Stand-in for the UnityEngine engine: the UI-related engine types (Canvas, fonts, sprites, textures,
// RectTransformUtility, immediate-mode GUI). Textures keep their pixels in an array; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Textures encode to real PNG bytes (RGBA, 8 bits per channel, zlib-compressed IDAT with
    /// CRC-checked chunks), while LoadImage reads only the IHDR size. GUI text and buttons are
    /// recorded as lines in GUI.drawing and moved to GUI.shown by EndFrame, which is what a test
    /// host reads and clicks.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum SpriteMeshType { FullRect, Tight }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100f;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;
        public void SetAlpha(float a) { alpha = a; }
        public float GetAlpha() => alpha;
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        int w, h;
        public Texture() { }
        public Texture(int width, int height) { w = width; h = height; }
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        Color[] Px => pixels ??= new Color[width * height];

        public Texture2D(int width, int height) : base(width, height) { }
        /// <summary>
        /// The format and mipChain arguments are ignored, unlike Unity, which creates the texture
        /// in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        /// <summary>
        /// Out-of-range coordinates are always clamped here, unlike Unity, which clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return new Color(0f, 0f, 0f, 0f);
            return Px[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = c;
        }

        public Color[] GetPixels() => (Color[])Px.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("Array size must be width * height");
            pixels = (Color[])colors.Clone();
        }

        /// <summary>
        /// Both overloads do nothing, unlike Unity, where Apply uploads the pixel changes to the
        /// GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }

        public bool Reinitialize(int width, int height)
        {
            this.width = width; this.height = height; pixels = null;
            return true;
        }

        // Takes the size of a PNG image; its pixels are not decoded (nothing is drawn) and stay blank.
        public bool LoadImage(byte[] data)
        {
            // Only data starting with the PNG signature is accepted, unlike Unity, which also
            // loads JPG data.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Reinitialize(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23]);
            return true;
        }

        // Reads from the active render target; nothing is rendered here, so the pixels stay as they are.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        // The stand-in has no JPG coder: the pixels are written as a PNG image.
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = Px[y * width + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a }) raw.WriteByte((byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            BE(ihdr, 0, (uint)width); BE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BE(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            uint crc = 0xFFFFFFFF;
            void Crc(byte[] a, int from) { for (int i = from; i < a.Length; i++) { crc ^= a[i]; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); } }
            Crc(head, 4); Crc(data, 0);
            byte[] tail = new byte[4];
            BE(tail, 0, ~crc);
            s.Write(head); s.Write(data); s.Write(tail);
        }
    }

    // Nothing is drawn, so a screenshot is a blank texture of the screen's size.
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // The pivot, pixelsPerUnit, extrude, meshType and border arguments are dropped, unlike
            // Unity, which builds the sprite from them.
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public static class RectTransformUtility
    {
        static Vector3 ToWorld(Camera cam, Vector2 screen, Transform plane)
        {
            if (cam == null) return new Vector3(screen.x, screen.y, plane.position.z);
            return cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, Vector3.Dot(plane.position - cam.transform.position, cam.transform.forward)));
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            Vector3 p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 l = rect.InverseTransformPoint(ToWorld(cam, screenPoint, rect));
            localPoint = new Vector2(l.x, l.y);
            // This always returns true, unlike Unity, which returns false when the screen point's
            // ray does not hit the rectangle's plane.
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public sealed class GUILayoutOption { }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyle() { }
        /// <summary>
        /// Only fontSize is copied, unlike Unity's copy constructor, which copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; }
    }

    public sealed class GUISkin { public GUIStyle label = new GUIStyle(); }

    // Immediate-mode GUI: nothing is drawn. The host calls OnGUI once a frame; what it shows is
    // kept for the host's screen until the next frame's OnGUI, and a button the host clicked
    // returns true in the next frame's OnGUI.
    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin { get; } = new GUISkin();
        internal static List<string> shown = new List<string>(), drawing = new List<string>();
        static string pressed;

        internal static void BeginFrame() { drawing = new List<string>(); }
        internal static void EndFrame() { shown = drawing; pressed = null; }

        internal static void Show(string text)
        {
            foreach (string line in (text ?? "").Split('\n')) if (line.Trim().Length > 0) drawing.Add(line.Trim());
        }

        internal static bool Button(string text)
        {
            drawing.Add("[" + text + "]");
            if (pressed != text) return false;
            pressed = null;
            return true;
        }

        // Picks the shown button whose text is the label, or else contains it.
        internal static bool ClickLabel(string label)
        {
            string b = shown.Find(s => string.Equals(s, "[" + label + "]", StringComparison.OrdinalIgnoreCase))
                ?? shown.Find(s => s.StartsWith("[") && s.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0);
            if (b == null) return false;
            pressed = b.Substring(1, b.Length - 2);
            return true;
        }

        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) => Show(text);
        public static void Box(Rect position, string text) => Show(text);
    }

    public static class GUILayout
    {
        static readonly GUILayoutOption option = new GUILayoutOption();
        public static GUILayoutOption Width(float w) => option;
        public static GUILayoutOption Height(float h) => option;
        public static GUILayoutOption MaxWidth(float w) => option;
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        /// <summary>
        /// The position always comes back unchanged, unlike Unity, which returns the position after
        /// the user scrolls.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(text);
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Show(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Show(text);
        public static void Space(float pixels) { }
    }
}

namespace UnityEngine.TextCore { public struct FaceInfo { } }
namespace UnityEngine.TextCore.LowLevel { public static class FontEngine { } }

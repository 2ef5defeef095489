// Stand-in for the Unity engine (not Unity's code): art assets. There is no renderer: textures
// keep their pixels, sprites their rectangle, clips their samples, materials their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; }
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
    }

    public class Texture2D : Texture
    {
        private Color32[] mPixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            mPixels = new Color32[Math.Max(0, width * height)];
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }

        /// <summary>A texture for frames another library draws into; here it is a blank one of that size.</summary>
        public static Texture2D CreateExternalTexture(int width, int height, TextureFormat format, bool mipChain, bool linear, IntPtr nativeTex)
        {
            return new Texture2D(width, height, format, mipChain);
        }

        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray()); return t; } }
        public static Texture2D blackTexture { get { return new Texture2D(4, 4); } }

        /// <summary>
        /// An out-of-range point gives clear; Unity clamps or repeats it by the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return InRange(x, y) ? (Color)mPixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color c) { if (InRange(x, y)) mPixels[y * width + x] = c; }
        /// <summary>The colour at a point given in 0..1 of the width and height, mixed from the four nearest pixels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (width <= 0 || height <= 0) return Color.clear;
            float x = Mathf.Clamp(u * width - 0.5f, 0, width - 1), y = Mathf.Clamp(v * height - 0.5f, 0, height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
            var bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x1, y0), x - x0);
            var top = Color.Lerp(GetPixel(x0, y1), GetPixel(x1, y1), x - x0);
            return Color.Lerp(bottom, top, y - y0);
        }
        private bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
        public Color[] GetPixels() { return Array.ConvertAll(mPixels, c => (Color)c); }
        /// <summary>There are no smaller mip levels kept: each level is the full picture.</summary>
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color32[] GetPixels32() { return (Color32[])mPixels.Clone(); }
        public void SetPixels(Color[] colors) { mPixels = Array.ConvertAll(colors, c => (Color32)c); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels32(Color32[] colors) { mPixels = (Color32[])colors.Clone(); }
        /// <summary>
        /// Does nothing, where Unity uploads the pixels to the graphics card.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int w, int h) { width = w; height = h; mPixels = new Color32[w * h]; return true; }
        public bool Reinitialize(int w, int h) { return Resize(w, h); }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

        /// <summary>How many raw frames were loaded into it (a video's texture).</summary>
        internal int framesLoaded;

        /// <summary>Keeps the pixels of a raw RGB24/RGBA32 frame.</summary>
        public void LoadRawTextureData(byte[] data)
        {
            framesLoaded++;
            // Bytes are read in r, g, b, a order for every 4-byte format, so ARGB32 or BGRA32
            // frames get channels moved; short data fills only the whole pixels it holds, where
            // Unity throws.
            int bpp = format == TextureFormat.RGB24 ? 3 : 4;
            int n = Math.Min(mPixels.Length, data.Length / bpp);
            for (int i = 0; i < n; i++)
                mPixels[i] = new Color32(data[i * bpp], data[i * bpp + 1], data[i * bpp + 2], bpp == 4 ? data[i * bpp + 3] : (byte)255);
        }
        public void LoadRawTextureData(IntPtr data, int size)
        {
            var bytes = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy(data, bytes, 0, size);
            LoadRawTextureData(bytes);
        }
        public byte[] GetRawTextureData()
        {
            // Always r, g, b, a bytes; Unity gives the texture's own format, such as 3 bytes a
            // pixel for RGB24.
            var bytes = new byte[mPixels.Length * 4];
            for (int i = 0; i < mPixels.Length; i++) { bytes[i * 4] = mPixels[i].r; bytes[i * 4 + 1] = mPixels[i].g; bytes[i * 4 + 2] = mPixels[i].b; bytes[i * 4 + 3] = mPixels[i].a; }
            return bytes;
        }

        /// <summary>Reads the size from a PNG or JPEG header; the picture itself is not decoded.</summary>
        public bool LoadImage(byte[] data)
        {
            mEncoded = data;
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50)
            {
                Resize(ReadBE(data, 16), ReadBE(data, 20));
                return true;
            }
            for (int i = 2; i + 9 < data.Length; i++)
                if (data[i] == 0xFF && (data[i + 1] == 0xC0 || data[i + 1] == 0xC2))
                {
                    Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                    return true;
                }
            return false;
        }
        private byte[] mEncoded;
        private static int ReadBE(byte[] b, int o) { return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3]; }
        /// <summary>
        /// Gives the bytes last passed to LoadImage, whatever pixels changed since, or else raw
        /// RGBA bytes; Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return mEncoded ?? GetRawTextureData(); }
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        private bool mCreated;
        public bool Create() { mCreated = true; return true; }
        public bool IsCreated() { return mCreated; }
        public void Release() { mCreated = false; }
        /// <summary>
        /// A new texture each call, and ReleaseTemporary does nothing; Unity reuses pooled ones.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Sized in pixels and centred at zero; Unity divides by pixels per unit and offsets by the
        /// pivot, so a 200 by 100 rect at 100 gives 2 by 1.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0)); } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot); }
    }

    public class AudioClip : Object
    {
        private float[] mData = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency == 0 ? 0f : (float)samples / frequency; } }
        public bool LoadAudioData() { return true; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, mData = new float[lengthSamples * channels] };
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && offsetSamples * channels + i < mData.Length; i++) data[i] = mData[offsetSamples * channels + i];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            for (int i = 0; i < data.Length && offsetSamples * channels + i < mData.Length; i++) mData[offsetSamples * channels + i] = data[i];
            return true;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null; Unity gives null for an unknown name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name) { return name.GetHashCode(); }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only shader and color; Unity's copy takes every property.
        /// </summary>
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
        public void SetFloat(string name, float value) { mValues[name] = value; }
        public float GetFloat(string name) { return mValues.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { mValues[name] = value; }
        public int GetInt(string name) { return mValues.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void SetColor(string name, Color value) { mValues[name] = value; }
        public Color GetColor(string name) { return mValues.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
        public void SetVector(string name, Vector4 value) { mValues[name] = value; }
        public Vector4 GetVector(string name) { return mValues.TryGetValue(name, out var v) && v is Vector4 c ? c : Vector4.zero; }
        public void SetTexture(string name, Texture value) { mValues[name] = value; }
        public Texture GetTexture(string name) { return mValues.TryGetValue(name, out var v) ? v as Texture : null; }
        /// <summary>
        /// True only for names set here; Unity asks the shader.
        /// </summary>
        public bool HasProperty(string name) { return mValues.ContainsKey(name); }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            color = mat.color; mainTexture = mat.mainTexture; mainTextureOffset = mat.mainTextureOffset; mainTextureScale = mat.mainTextureScale;
            foreach (var p in mat.mValues) mValues[p.Key] = p.Value;
        }
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get { return 14; } }
        public bool dynamic { get { return true; } }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            // Always true, advance half the size (20 gives 10, 0 gives 0); Unity gives false for a
            // character not in the font texture.
            info = new CharacterInfo { index = ch, advance = Math.Max(1, size) / 2 };
            return true;
        }
    }

    public struct CharacterInfo
    {
        public int index;
        public int advance;
        public int size;
        public int glyphWidth { get { return advance; } }
    }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

// Stand-in for the Unity engine: textures, sprites, render textures, materials and shaders. A
// Texture2D holds a real pixel buffer (made on first use); LoadImage reads a PNG's size and pixels
// (a JPEG's size), EncodeToPNG writes a real PNG. Nothing is drawn: GL and Graphics do nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private int _width, _height;
        private Color32[] _pixels;
        private Texture2D _pixelsOwner;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mip chain are ignored: pixels are always kept as Color32 with no mip
        /// levels, whereas Unity stores the asked format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            _width = width;
            _height = height;
        }

        public override int width { get { return _width; } set { throw new NotSupportedException("Texture2D width is read-only"); } }
        public override int height { get { return _height; } set { throw new NotSupportedException("Texture2D height is read-only"); } }

        /// <summary>The buffer, own to this texture: a copy made by Instantiate gets its own on first write.</summary>
        private Color32[] Pixels(bool write)
        {
            if (_pixels == null)
            {
                _pixels = new Color32[_width * _height];
                _pixelsOwner = this;
            }
            else if (write && !ReferenceEquals(_pixelsOwner, this))
            {
                _pixels = (Color32[])_pixels.Clone();
                _pixelsOwner = this;
            }
            return _pixels;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != _width * _height) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, Pixels(true), colors.Length);
        }
        /// <summary>
        /// Does nothing here, as there is no GPU copy; in Unity, Apply uploads the set pixels to
        /// the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies the active render texture's pixels (blank: nothing renders) into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { ReadPixels(source, destX, destY); }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            Color32[] p = Pixels(true);
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= _width || dy >= _height) continue;
                    // With no active render texture each pixel reads as opaque black; Unity reads
                    // from the screen instead.
                    p[dy * _width + dx] = rt == null ? new Color32(0, 0, 0, 255) : rt.Pixel((int)source.x + x, (int)source.y + y);
                }
            }
        }

        /// <summary>Reads a PNG (size and pixels) or a JPEG (size only); false for other data.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (Png.TryDecode(data, out int w, out int h, out Color32[] pixels))
            {
                _width = w; _height = h; _pixels = pixels; _pixelsOwner = this;
                return true;
            }
            if (Png.TryJpegSize(data, out w, out h))
            {
                // A JPEG gives only its size here, so the texture reads as transparent black;
                // Unity decodes its pixels.
                _width = w; _height = h; _pixels = null;
                return true;
            }
            return false;
        }

        public byte[] EncodeToPNG() { return Png.Encode(_width, _height, Pixels(false)); }

        internal static Texture2D Blank(string name)
        {
            return new Texture2D(2, 2) { name = name };
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            // The pivot is dropped here; Unity keeps it in the sprite.
            return new Sprite { texture = texture, rect = rect };
        }

        internal static Sprite Blank(string name)
        {
            Texture2D tex = Texture2D.Blank(name);
            Sprite s = Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    /// <summary>A render target: nothing renders into it, so it reads as cleared (GL.Clear sets its colour).</summary>
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> _temporary = new List<RenderTexture>();
        internal Color32 clearColor = new Color32(0, 0, 0, 0);

        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer) { name = "TempBuffer " + width + "x" + height };
            _temporary.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (_temporary.Remove(temp) && active == temp) active = null;
        }

        internal Color32 Pixel(int x, int y) { return clearColor; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known: the stand-in does not render with them.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a name it has no shader for.
            if (!_shaders.TryGetValue(name, out Shader s) || s == null) _shaders[name] = s = new Shader { name = name };
            return s;
        }

    }

    /// <summary>A material's properties are kept by name; a copy made by Instantiate gets its own on first write.</summary>
    public class Material : Object
    {
        private Dictionary<string, object> _props = new Dictionary<string, object>();
        private Material _propsOwner;

        private readonly Shader _shader;

        public Material(Shader shader) { _shader = shader; _propsOwner = this; }

        private void Set(string name, object value)
        {
            if (!ReferenceEquals(_propsOwner, this))
            {
                _props = new Dictionary<string, object>(_props);
                _propsOwner = this;
            }
            _props[name] = value;
        }
        private T Get<T>(string name, T fallback) { return _props.TryGetValue(name, out object v) && v is T t ? t : fallback; }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetColor(string name, Color value) { Set(name, value); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { Set(name, value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { Set(name, (float)value); }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { Set(name, value); }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { Set(name, value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
    }

    public static class GL
    {
        /// <summary>Clears the active render texture to the colour.</summary>
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            if (clearColor && RenderTexture.active != null) RenderTexture.active.clearColor = backgroundColor;
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Does nothing, so dest keeps its clear colour; Unity draws source into dest through the
        /// material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

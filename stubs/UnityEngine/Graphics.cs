// stands in for the Unity engine: colours, textures, sprites and text assets (no GPU: compute shaders exist and never run)
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static implicit operator Color32(Color c) => new(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));
        public static implicit operator Color(Color32 c) => new(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        static byte Byte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public static void RGBToHSV(Color rgb, out float H, out float S, out float V)
        {
            var max = Math.Max(rgb.r, Math.Max(rgb.g, rgb.b));
            var delta = max - Math.Min(rgb.r, Math.Min(rgb.g, rgb.b));
            V = max;
            S = max > 0 ? delta / max : 0;
            if (delta <= 0)
                H = 0;
            else if (max == rgb.r)
                H = (rgb.g - rgb.b) / delta / 6f;
            else if (max == rgb.g)
                H = (2 + (rgb.b - rgb.r) / delta) / 6f;
            else
                H = (4 + (rgb.r - rgb.g) / delta) / 6f;
            if (H < 0)
                H += 1;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            var sector = H * 6f % 6f;
            float Channel(float n)
            {
                var k = (n + sector) % 6f;
                return V - V * S * Math.Max(0, Math.Min(k, Math.Min(4 - k, 1)));
            }
            return new Color(Channel(5), Channel(3), Channel(1));
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    }

    public static class ColorUtility
    {
        // #RGB, #RRGGBB or #RRGGBBAA
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (htmlString == null || !htmlString.StartsWith("#"))
                return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3)
                hex = string.Concat(hex.Select(digit => $"{digit}{digit}"));
            // Colour names such as red, and the four-digit #RGBA form, give false here, while
            // Unity accepts them.
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, null, out var value))
                return false;
            if (hex.Length == 6)
                value = value << 8 | 0xFF;
            color = new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }
    }

    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public enum RenderTextureFormat
    {
        RGB111110Float = 22
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public HideFlags hideFlags { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height)
        {
        }

        // decodes a PNG or JPEG; other bytes leave the texture as it was
        public bool LoadImage(byte[] data)
        {
            try
            {
                using var bitmap = new System.Drawing.Bitmap(new MemoryStream(data));
                if (!bitmap.RawFormat.Equals(ImageFormat.Png) && !bitmap.RawFormat.Equals(ImageFormat.Jpeg))
                    return false;
                width = bitmap.Width;
                height = bitmap.Height;
                // Only the size is taken from the image: the pixels are dropped rather than
                // decoded, unlike Unity, which fills the texture with them.
                pixels = null;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, width, height, colors);

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            pixels ??= new Color32[width * height];
            for (var row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
        }

        /// <summary>
        /// This does nothing here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Compress(bool highQuality) { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public bool enableRandomWrite { get; set; }
        /// <summary>
        /// This always returns false and creates nothing, while Unity returns true once the texture
        /// exists.
        /// </summary>
        public bool Create() => false;
    }

    public class ComputeShader : Object
    {
        public int FindKernel(string name) => throw new NotSupportedException("no GPU");
        public void SetTexture(int kernelIndex, string name, Texture texture) => throw new NotSupportedException("no GPU");
        public void SetFloats(string name, params float[] values) => throw new NotSupportedException("no GPU");
        public void SetFloat(string name, float value) => throw new NotSupportedException("no GPU");
        public void SetBool(string name, bool value) => throw new NotSupportedException("no GPU");
        public void Dispatch(int kernelIndex, int x, int y, int z) => throw new NotSupportedException("no GPU");
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored, so the sprite is the whole texture, while Unity cuts the
        /// rect out of it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }
}

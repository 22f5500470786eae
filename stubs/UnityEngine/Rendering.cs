// Stand-in for UnityEngine's textures, Graphics.Blit, ImageConversion (real PNG via BigGustave), ScreenCapture and UnityEngine.Rendering's AsyncGPUReadback.
using System;
using System.IO;
using BigGustave;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum RenderTextureFormat { Default = 7 }
    public enum FilterMode { Point, Bilinear }

    // Stand-in: `pixels` holds the image, row by row from the bottom (y = 0); the host or a test may read or write it.
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
        public Color[] pixels;

        internal void Allocate(int w, int h, Color fill)
        {
            width = w; height = h; pixels = new Color[w * h];
            Array.Fill(pixels, fill);
        }
    }

    // Made clear (0,0,0,0); no GPU side, so Create/Release are not needed.
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTextureFormat format { get; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            Allocate(width, height, Color.clear);
            this.format = format;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) =>
            new RenderTexture(width, height, depthBuffer, format);

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    // Pixels are stored at 8 bits per channel; RGB24 keeps alpha at 1. A new texture is black (transparent if it has alpha).
    public class Texture2D : Texture
    {
        bool alpha;
        static Texture2D black;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            alpha = textureFormat != TextureFormat.RGB24;
            Allocate(width, height, alpha ? Color.clear : Color.black);
        }

        // One shared 4x4 transparent black texture (remade if destroyed).
        public static Texture2D blackTexture => black ? black : (black = new Texture2D(4, 4));

        Color Store(Color c)
        {
            Color32 b = c;
            if (!alpha) b.a = 255;
            return b;
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * width + x, block, j * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Store(colors[i]);
        }

        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Copies from RenderTexture.active; with none active, from the screen, which is blank (Graphics.Blank).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture src = RenderTexture.active;
            int sw = src ? src.width : Screen.width, sh = src ? src.height : Screen.height;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int x = destX + i, y = destY + j, sx = (int)source.x + i, sy = (int)source.y + j;
                    if (x < width && y < height && sx < sw && sy < sh)
                        pixels[y * width + x] = Store(src ? src.pixels[sy * sw + sx] : Graphics.Blank);
                }
        }

        internal void Load(Png png)
        {
            alpha = png.HasAlphaChannel;
            Allocate(png.Width, png.Height, Color.clear);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Pixel p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, alpha ? p.A : (byte)255);
                }
        }
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => Encode(tex.pixels, tex.width, tex.height);

        // PNG only; the texture takes the image's size. False (texture unchanged) if the data is not a PNG.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            tex.Load(png);
            return true;
        }

        // Always RGBA: BigGustave's own palette/RGB output does not read back for every image.
        internal static byte[] Encode(Color[] pixels, int w, int h)
        {
            PngBuilder png = PngBuilder.Create(w, h, true);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, h - 1 - y);
                }
            return png.Save(new PngBuilder.SaveOptions { AttemptCompression = true });
        }

        internal static byte[] BlankPNG(int w, int h)
        {
            var pixels = new Color[w * h];
            Array.Fill(pixels, Graphics.Blank);
            return Encode(pixels, w, h);
        }
    }

    public static class Graphics
    {
        // What every camera "renders": flat mid grey.
        internal static readonly Color Blank = new Color(0.5f, 0.5f, 0.5f, 1f);

        // Makes dest active and scales source into it, each target texel the average of the source texels it covers (a 1x1 target gets the average of all).
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (!dest) return;
            int sw = source.width, sh = source.height, dw = dest.width, dh = dest.height;
            for (int y = 0; y < dh; y++)
            {
                int y0 = y * sh / dh, y1 = Math.Max(y0 + 1, (y + 1) * sh / dh);
                for (int x = 0; x < dw; x++)
                {
                    int x0 = x * sw / dw, x1 = Math.Max(x0 + 1, (x + 1) * sw / dw);
                    float r = 0, g = 0, b = 0, a = 0, n = (x1 - x0) * (y1 - y0);
                    for (int j = y0; j < y1; j++)
                        for (int i = x0; i < x1; i++)
                        {
                            Color c = source.pixels[j * sw + i];
                            r += c.r; g += c.g; b += c.b; a += c.a;
                        }
                    dest.pixels[y * dw + x] = new Color(r / n, g / n, b / n, a / n);
                }
            }
        }
    }

    public static class ScreenCapture
    {
        // Writes a blank PNG of the screen size times superSize at once; relative paths start at the current directory,
        // and a missing folder is created.
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            string path = Path.GetFullPath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, ImageConversion.BlankPNG(Screen.width * superSize, Screen.height * superSize));
        }
    }
}

namespace UnityEngine.Rendering
{
    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src) => new AsyncGPUReadbackRequest((Color[])src.pixels.Clone());
    }

    // Done at once, holding the texture's pixels as they were at the request; GetData reads them as Color32 only.
    public struct AsyncGPUReadbackRequest
    {
        readonly Color[] data;
        internal AsyncGPUReadbackRequest(Color[] data) { this.data = data; }
        public void WaitForCompletion() { }
        public NativeArray<T> GetData<T>(int layer = 0) where T : struct => new NativeArray<T>((T[])(object)Array.ConvertAll(data, c => (Color32)c));
    }
}

// Stand-in for Android.Graphics: the pixel work is done by SkiaSharp.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        internal SKColor ToSKColor() => new SKColor(R, G, B, A);
    }

    public class Bitmap : IDisposable
    {
        public enum Config
        {
            Argb8888
        }

        public enum CompressFormat
        {
            Jpeg,
            Png,
            Webp
        }

        internal Bitmap(SKBitmap native)
        {
            Native = native;
        }

        internal SKBitmap Native { get; }

        public int Width => Native.Width;

        public int Height => Native.Height;

        /// <summary>
        /// The config is ignored; the pixels are always RGBA with premultiplied alpha.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            new Bitmap(new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));

        /// <summary>
        /// Decodes PNG, JPEG or WebP data; gives null when the data is no image.
        /// </summary>
        internal static Bitmap Decode(Stream stream)
        {
            var native = SKBitmap.Decode(stream);
            return native == null ? null : new Bitmap(native);
        }

        public Config GetConfig() => Config.Argb8888;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var encoded = format == CompressFormat.Png ? SKEncodedImageFormat.Png : format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Webp;
            return Native.Encode(stream, encoded, quality);
        }

        public void Dispose() => Native.Dispose();
    }

    public class Matrix
    {
        /// <summary>
        /// Always the identity in this stub, with no way to change it, so DrawBitmap draws at the
        /// canvas origin without scaling.
        /// </summary>
        internal SKMatrix Native { get; } = SKMatrix.Identity;
    }

    public class ColorFilter
    {
        internal SKColorFilter Native { get; set; }
    }

    /// <summary>
    /// Each colour channel becomes channel * mul / 255 + add, clamped to 255; alpha is kept.
    /// </summary>
    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(Color mul, Color add)
        {
            Native = SKColorFilter.CreateLighting(mul.ToSKColor(), add.ToSKColor());
        }
    }

    public class Paint : IDisposable
    {
        internal SKPaint Native { get; } = new SKPaint();

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            Native.ColorFilter = filter?.Native;
            return filter;
        }

        public void Dispose() => Native.Dispose();
    }

    public class Canvas : IDisposable
    {
        readonly SKCanvas _native;

        public Canvas(Bitmap bitmap)
        {
            _native = new SKCanvas(bitmap.Native);
        }

        public void Rotate(float degrees, float px, float py) => _native.RotateDegrees(degrees, px, py);

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
            _native.Save();
            var native = matrix.Native;
            _native.Concat(ref native);
            _native.DrawBitmap(bitmap.Native, 0, 0, paint?.Native);
            _native.Restore();
            _native.Flush();
        }

        public void Dispose() => _native.Dispose();
    }
}

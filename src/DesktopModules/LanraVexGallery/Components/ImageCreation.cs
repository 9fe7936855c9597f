/*
 * Makes gallery thumbnails from a source image in one of two ways: fill and crop, or fit inside.
 * Each public method loads the source with GDI+, works out a scale and a target rectangle, and
 * passes both to Save. Save creates the output folder, draws the scaled source with bicubic
 * interpolation into a new 32-bit bitmap, and writes the result. JPEG output goes through the GDI+
 * encoder. WebP output goes through libwebp called by P/Invoke: the pixels are locked, encoded
 * into a native buffer, copied into managed memory, and the buffer is released with libwebp's own
 * free function.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace LanraVex.Modules.LanraVexGallery
{
    /// <summary>
    /// Writes the gallery thumbnails to {home}swsuperslidemedia/{moduleId}/{displayType}/{subFolder}{file name}, as JPEG or WebP.
    /// </summary>
    public class ImageCreation
    {
        /// <summary>
        /// Returns the encoded size in bytes and sets output to a buffer that libwebp allocates, so
        /// the caller must release it with WebPFree.
        /// </summary>
        [DllImport("libwebp.so.7")]
        private static extern UIntPtr WebPEncodeBGRA(IntPtr bgra, int width, int height, int stride, float quality, out IntPtr output);

        [DllImport("libwebp.so.7")]
        private static extern void WebPFree(IntPtr pointer);

        /// <summary>
        /// Fills exactly width x height, cropping what is over.
        /// </summary>
        public static void SmartResizeAndCrop(string homeMapPath, string homeDirectory, string sourceFile, int moduleId, string displayType,
            int width, int height, string subFolder, int jpegQuality, bool webp, int webpQuality)
        {
            // GDI+ keeps the source file open while the Bitmap exists; the using block releases it
            // after drawing.
            using (var source = new Bitmap(sourceFile))
            {
                // The larger ratio makes the image cover both sides. Example: an 800x600 source
                // and a 200x200 target give scale max(0.25, 0.333) = 0.333, so the drawn size is
                // 266.7x200.
                float scale = Math.Max((float)width / source.Width, (float)height / source.Height);
                float w = source.Width * scale, h = source.Height * scale;
                // The rectangle is centred, so the overflow is split between both edges. For
                // 266.7x200 the x position is (200 - 266.7) / 2 = -33.3, so 33.3 px are cut off on
                // the left and on the right.
                Save(source, width, height, new RectangleF((width - w) / 2, (height - h) / 2, w, h), homeMapPath, sourceFile, moduleId, displayType, subFolder, jpegQuality, webp, webpQuality);
            }
        }

        /// <summary>
        /// Fits inside width x height, keeping the proportions.
        /// </summary>
        public static void GenerateViewerThumb(string homeMapPath, string homeDirectory, string sourceFile, int moduleId, string displayType,
            int width, int height, string subFolder, int jpegQuality, bool webp, int webpQuality)
        {
            using (var source = new Bitmap(sourceFile))
            {
                // The smaller ratio keeps the whole image inside. Example: 800x600 into 200x200
                // gives scale 0.25 and a 200x150 thumbnail.
                float scale = Math.Min((float)width / source.Width, (float)height / source.Height);
                // Rounding can reach 0 for very thin images, e.g. 10000x10 at scale 0.01 gives a
                // height of 0.1, which rounds to 0. Math.Max keeps every side at least 1 pixel,
                // because a Bitmap cannot have a zero side.
                int w = Math.Max(1, (int)Math.Round(source.Width * scale)), h = Math.Max(1, (int)Math.Round(source.Height * scale));
                Save(source, w, h, new RectangleF(0, 0, w, h), homeMapPath, sourceFile, moduleId, displayType, subFolder, jpegQuality, webp, webpQuality);
            }
        }

        private static void Save(Bitmap source, int width, int height, RectangleF target, string homeMapPath, string sourceFile, int moduleId,
            string displayType, string subFolder, int jpegQuality, bool webp, int webpQuality)
        {
            // Directory.CreateDirectory creates any missing levels and does nothing when the
            // folder already exists.
            string folder = Path.Combine(homeMapPath, "swsuperslidemedia", moduleId.ToString(), displayType, subFolder);
            Directory.CreateDirectory(folder);
            // WebP replaces the extension with .webp; JPEG output keeps the source's file name
            // unchanged. In both cases an existing file with that name is overwritten.
            string file = Path.Combine(folder, webp ? Path.GetFileNameWithoutExtension(sourceFile) + ".webp" : Path.GetFileName(sourceFile));
            using (var thumb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    // The new bitmap starts transparent. In both callers the target rectangle
                    // covers it fully, so none of that transparency remains.
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(source, target);
                }
                if (webp)
                {
                    SaveWebp(thumb, file, webpQuality);
                    return;
                }
                using (var parameters = new EncoderParameters(1))
                {
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)jpegQuality);
                    // The GDI+ quality parameter must be a long. The JPEG encoder is looked up
                    // among the installed encoders by its format GUID.
                    thumb.Save(file, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                }
            }
        }

        private static void SaveWebp(Bitmap thumb, string file, int quality)
        {
            // In memory, Format32bppArgb stores each pixel as blue, green, red and alpha bytes,
            // which is the order WebPEncodeBGRA expects. Stride is the byte length of one row.
            BitmapData data = thumb.LockBits(new Rectangle(0, 0, thumb.Width, thumb.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                IntPtr output;
                int size = (int)WebPEncodeBGRA(data.Scan0, thumb.Width, thumb.Height, data.Stride, quality, out output);
                var bytes = new byte[size];
                // The native bytes are copied into a managed array before WebPFree, because the
                // buffer is invalid after it is freed.
                Marshal.Copy(output, bytes, 0, size);
                WebPFree(output);
                File.WriteAllBytes(file, bytes);
            }
            finally
            {
                // Unlocking in finally leaves the bitmap usable and disposable even when encoding
                // or writing throws.
                thumb.UnlockBits(data);
            }
        }
    }
}

// Stands in for LordeVan.Utilities.ImageUtility of the maker's utility library (not served by any registry).
// Image work with System.Drawing (GDI+; libgdiplus under Mono): decoding, type conversion (jpg, png, bmp, tif,
// gif, and pdf as a one-page document holding the image), size reduction, and tracing a PNG signature into SVG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace LordeVan.Utilities
{
    public class ImageUtility : IDisposable
    {
        private const string NO_DECODE_ERR = "no decode delegate for this image format";
        private const long MIN_JPEG_QUALITY = 10;
        private const long START_JPEG_QUALITY = 90;

        /// <summary>Decodes an image; its RawFormat tells the format of the bytes.</summary>
        public static Image ByteArrayToImage(byte[] bytes)
        {
            // The stream must stay open for the life of the image (GDI+ reads it lazily)
            return Image.FromStream(new MemoryStream(bytes));
        }

        /// <summary>
        /// Converts a base64-encoded image to the given type ("jpg"/"jpeg", "png", "bmp", "tif"/"tiff", "gif" or "pdf")
        /// and returns the result base64-encoded.
        /// </summary>
        public string ConvertImageType(string base64EncodedImage, string type)
        {
            byte[] bytes = Convert.FromBase64String(base64EncodedImage);
            using (Image image = Decode(bytes))
            {
                string t = (type ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();
                byte[] converted;
                switch (t)
                {
                    case "jpg":
                    case "jpeg":
                        converted = EncodeJpeg(image, START_JPEG_QUALITY, image.Width, image.Height);
                        break;
                    case "png":
                        converted = Encode(image, ImageFormat.Png);
                        break;
                    case "bmp":
                        converted = Encode(image, ImageFormat.Bmp);
                        break;
                    case "tif":
                    case "tiff":
                        converted = Encode(image, ImageFormat.Tiff);
                        break;
                    case "gif":
                        converted = Encode(image, ImageFormat.Gif);
                        break;
                    case "pdf":
                        converted = ToPdf(image);
                        break;
                    default:
                        throw new ArgumentException($"Unsupported image type '{type}'", nameof(type));
                }
                return Convert.ToBase64String(converted);
            }
        }

        /// <summary>
        /// Re-encodes the image as JPEG until it holds no more than maxSizeBytes: first lowering the quality by
        /// stepPercent points (if reduceQuality), then shrinking both sides by stepPercent percent (if reduceDimensions).
        /// The image is replaced only by a smaller encoding.
        /// </summary>
        public void compressImage(int maxSizeBytes, ref byte[] imageBytes, bool reduceQuality, bool reduceDimensions, int stepPercent)
        {
            if (imageBytes == null || imageBytes.Length <= maxSizeBytes)
                return;
            if (stepPercent <= 0 || stepPercent >= 100)
                throw new ArgumentOutOfRangeException(nameof(stepPercent));

            using (Image image = Decode(imageBytes))
            {
                long quality = START_JPEG_QUALITY;
                double scale = 1.0;
                byte[] best = imageBytes;
                while (true)
                {
                    int width = Math.Max(1, (int)Math.Round(image.Width * scale));
                    int height = Math.Max(1, (int)Math.Round(image.Height * scale));
                    byte[] candidate = EncodeJpeg(image, quality, width, height);
                    if (candidate.Length < best.Length)
                        best = candidate;
                    if (candidate.Length <= maxSizeBytes)
                        break;

                    if (reduceQuality && quality - stepPercent >= MIN_JPEG_QUALITY)
                        quality -= stepPercent;
                    else if (reduceDimensions && width > 1 && height > 1)
                        scale *= (100 - stepPercent) / 100.0;
                    else
                        break;
                }
                imageBytes = best;
            }
        }

        /// <summary>
        /// Traces a PNG (a signature: dark strokes on a light or transparent ground) into SVG: every run of ink pixels
        /// becomes a rectangle of a single path, runs repeated on following rows are merged into one rectangle.
        /// </summary>
        public string PNGtoSVG(byte[] pngBytes)
        {
            using (Image decoded = Decode(pngBytes))
            using (Bitmap bmp = new Bitmap(decoded.Width, decoded.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.Transparent);
                    g.DrawImage(decoded, 0, 0, decoded.Width, decoded.Height);
                }

                int w = bmp.Width, h = bmp.Height;
                int[] pixels = new int[w * h];
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    for (int y = 0; y < h; y++)
                        Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * w, w);
                }
                finally
                {
                    bmp.UnlockBits(data);
                }

                // open rectangles keyed by (x, width) -> (top, height)
                var open = new Dictionary<(int x, int len), (int top, int height)>();
                var done = new List<(int x, int y, int w, int h)>();
                for (int y = 0; y < h; y++)
                {
                    var seen = new HashSet<(int, int)>();
                    int x = 0;
                    while (x < w)
                    {
                        if (!IsInk(pixels[y * w + x])) { x++; continue; }
                        int start = x;
                        while (x < w && IsInk(pixels[y * w + x])) x++;
                        var key = (start, x - start);
                        seen.Add(key);
                        if (open.TryGetValue(key, out var r))
                            open[key] = (r.top, r.height + 1);
                        else
                            open[key] = (y, 1);
                    }
                    foreach (var key in open.Keys.Where(k => !seen.Contains(k)).ToList())
                    {
                        var r = open[key];
                        done.Add((key.x, r.top, key.len, r.height));
                        open.Remove(key);
                    }
                }
                done.AddRange(open.Select(o => (o.Key.x, o.Value.top, o.Key.len, o.Value.height)));

                var sb = new StringBuilder();
                sb.Append("<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\"");
                sb.AppendFormat(CultureInfo.InvariantCulture, " width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\">", w, h);
                if (done.Count > 0)
                {
                    sb.Append("<path fill=\"#000000\" d=\"");
                    foreach (var r in done.OrderBy(r => r.y).ThenBy(r => r.x))
                        sb.AppendFormat(CultureInfo.InvariantCulture, "M{0} {1}h{2}v{3}h-{2}z", r.x, r.y, r.w, r.h);
                    sb.Append("\"/>");
                }
                sb.Append("</svg>");
                return sb.ToString();
            }
        }

        public void Dispose()
        {
        }

        #region helpers

        private static bool IsInk(int argb)
        {
            int a = (argb >> 24) & 0xFF, r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
            if (a < 128) return false;
            int luminance = (299 * r + 587 * g + 114 * b) / 1000;
            return luminance < 160;
        }

        private static Image Decode(byte[] bytes)
        {
            try
            {
                return ByteArrayToImage(bytes);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException(NO_DECODE_ERR, ex);
            }
        }

        private static byte[] Encode(Image image, ImageFormat format)
        {
            using (var bmp = new Bitmap(image))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>JPEG of the image drawn at the given size on a white ground (JPEG has no transparency).</summary>
        private static byte[] EncodeJpeg(Image image, long quality, int width, int height)
        {
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(image, 0, 0, width, height);
                }
                using (var parms = new EncoderParameters(1))
                using (var ms = new MemoryStream())
                {
                    parms.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    bmp.Save(ms, codec, parms);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>A one-page PDF whose page is the image (JPEG, DCTDecode), one point per pixel.</summary>
        private static byte[] ToPdf(Image image)
        {
            byte[] jpeg = EncodeJpeg(image, START_JPEG_QUALITY, image.Width, image.Height);
            int w = image.Width, h = image.Height;
            string content = string.Format(CultureInfo.InvariantCulture, "q {0} 0 0 {1} 0 0 cm /Im0 Do Q", w, h);

            var ms = new MemoryStream();
            var offsets = new List<long>();
            Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); ms.Write(b, 0, b.Length); };

            write("%PDF-1.4\n");
            offsets.Add(ms.Position);
            write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            offsets.Add(ms.Position);
            write("2 0 obj\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\nendobj\n");
            offsets.Add(ms.Position);
            write(string.Format(CultureInfo.InvariantCulture,
                "3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>\nendobj\n", w, h));
            offsets.Add(ms.Position);
            write(string.Format(CultureInfo.InvariantCulture,
                "4 0 obj\n<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {2} >>\nstream\n",
                w, h, jpeg.Length));
            ms.Write(jpeg, 0, jpeg.Length);
            write("\nendstream\nendobj\n");
            offsets.Add(ms.Position);
            write(string.Format(CultureInfo.InvariantCulture, "5 0 obj\n<< /Length {0} >>\nstream\n{1}\nendstream\nendobj\n", content.Length, content));

            long xref = ms.Position;
            write(string.Format(CultureInfo.InvariantCulture, "xref\n0 {0}\n0000000000 65535 f \n", offsets.Count + 1));
            foreach (long offset in offsets)
                write(string.Format(CultureInfo.InvariantCulture, "{0:D10} 00000 n \n", offset));
            write(string.Format(CultureInfo.InvariantCulture, "trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", offsets.Count + 1, xref));
            return ms.ToArray();
        }

        #endregion
    }
}

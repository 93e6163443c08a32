using System;
using System.Drawing;
using System.Linq;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;


namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Renders a barcode as ZXing's BitmapRenderer does, then writes some extra lines of text beneath it
    /// (for instance the name and address that a location barcode stands for).
    /// </summary>
    public class BitmapRendererWithExtraText : BitmapRenderer
    {
        private readonly string[] extraText;

        public BitmapRendererWithExtraText(string[] extraText)
        {
            // A null array is treated as empty. Blank entries are dropped and the rest trimmed, so
            // no empty rows are drawn.
            this.extraText = (extraText ?? new string[0]).Where(x => !String.IsNullOrWhiteSpace(x)).Select(x => x.Trim()).ToArray();
        }

        public override Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            Bitmap barcode = base.Render(matrix, format, content, options);
            if (extraText.Length == 0)
            {
                // With no text, the base bitmap is returned as is and left to the caller to
                // dispose.
                return barcode;
            }

            // On this path the base bitmap is disposed after it is copied into the larger result.
            using (barcode)
            using (Graphics measure = Graphics.FromImage(barcode))
            {
                SizeF[] sizes = extraText.Select(x => measure.MeasureString(x, TextFont)).ToArray();
                // The canvas is as wide as the wider of the barcode and the longest text line. Its
                // height is the barcode height plus every line's measured height.
                int width = Math.Max(barcode.Width, (int)Math.Ceiling(sizes.Max(x => x.Width)));
                int height = barcode.Height + (int)Math.Ceiling(sizes.Sum(x => x.Height));

                Bitmap result = new Bitmap(width, height);
                using (Graphics g = Graphics.FromImage(result))
                using (Brush brush = new SolidBrush(Foreground))
                {
                    g.Clear(Background);
                    // The barcode and each text line are centred horizontally, and the lines are
                    // stacked below the barcode in the order given.
                    g.DrawImage(barcode, (width - barcode.Width) / 2, 0, barcode.Width, barcode.Height);

                    float y = barcode.Height;
                    for (int i = 0; i < extraText.Length; i++)
                    {
                        g.DrawString(extraText[i], TextFont, brush, (width - sizes[i].Width) / 2, y);
                        y += sizes[i].Height;
                    }
                }
                return result;
            }
        }
    }
}

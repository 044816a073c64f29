// Stand-in for the BarcodeLib library (namespace BarcodeLib), with the members src/Form1.LabelPrintingAndConstructor.cs uses.
// The bars are encoded by the NuGet package ZXing.Net 0.16.11 (CODE_128, UPC_A); the image and its
// text label are drawn here with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Text;
using ZXing;
using ZXing.Common;

namespace BarcodeLib
{
    /// <summary>
    /// The symbologies the program asks for.
    /// </summary>
    public enum TYPE
    {
        UPCA,
        CODE128
    }

    /// <summary>
    /// Where the bars sit across the image width.
    /// </summary>
    public enum AlignmentPositions
    {
        CENTER
    }

    /// <summary>
    /// Where the text label sits.
    /// </summary>
    public enum LabelPositions
    {
        BOTTOMCENTER
    }

    /// <summary>
    /// Draws a linear barcode into an image.
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// Blank modules kept free on each side of the bars, so that scanners find the code.
        /// </summary>
        private const int QuietZoneModules = 10;

        /// <summary>
        /// Image width in pixels; Encode sets it from its argument.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Image height in pixels; Encode sets it from its argument.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Where the bars sit across the image width.
        /// </summary>
        public AlignmentPositions Alignment { get; set; }

        /// <summary>
        /// The symbology; Encode sets it from its argument.
        /// </summary>
        public TYPE EncodedType { get; set; }

        /// <summary>
        /// Draws the encoded text under the bars.
        /// </summary>
        public bool IncludeLabel { get; set; }

        /// <summary>
        /// Rotation or flip applied to the finished image.
        /// </summary>
        public RotateFlipType RotateFlipType { get; set; }

        /// <summary>
        /// Where the text label sits.
        /// </summary>
        public LabelPositions LabelPosition { get; set; }

        /// <summary>
        /// Encodes the data and draws it: whole-pixel modules as wide as the width allows with a
        /// quiet zone of ten modules on each side (at least one pixel, so the image grows when the
        /// bars do not fit), centred (Alignment CENTER), with the data text under the bars when
        /// IncludeLabel is set.
        /// </summary>
        /// <param name="_type">The symbology.</param>
        /// <param name="_data">The text to encode.</param>
        /// <param name="_foreColor">Bar and text colour.</param>
        /// <param name="_backColor">Background colour.</param>
        /// <param name="_width">Image width in pixels.</param>
        /// <param name="_height">Image height in pixels.</param>
        public Image Encode(TYPE _type, string _data, Color _foreColor, Color _backColor, int _width, int _height)
        {
            EncodedType = _type;
            Width = _width;
            Height = _height;

            var writer = new BarcodeWriter
            {
                Format = _type == TYPE.UPCA ? BarcodeFormat.UPC_A : BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = 0, Height = 1, Margin = 0, PureBarcode = true }
            };
            BitMatrix bars = writer.Encode(_data);

            var moduleWidth = Math.Max(1, _width / (bars.Width + 2 * QuietZoneModules));
            var barsWidth = bars.Width * moduleWidth;
            var imageWidth = Math.Max(_width, barsWidth);
            var left = (imageWidth - barsWidth) / 2;

            var image = new Bitmap(imageWidth, _height);
            using (var graphics = Graphics.FromImage(image))
            using (var foreBrush = new SolidBrush(_foreColor))
            {
                graphics.Clear(_backColor);
                var barsHeight = _height;
                if (IncludeLabel)
                {
                    using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, _height / 8), FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        var labelHeight = font.Height;
                        barsHeight = Math.Max(1, _height - labelHeight);
                        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                        var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far };
                        graphics.DrawString(_data, font, foreBrush, new RectangleF(0, barsHeight, imageWidth, _height - barsHeight), format);
                    }
                }
                for (var x = 0; x < bars.Width; x++)
                {
                    if (bars[x, 0])
                    {
                        graphics.FillRectangle(foreBrush, left + x * moduleWidth, 0, moduleWidth, barsHeight);
                    }
                }
            }
            image.RotateFlip(RotateFlipType);
            return image;
        }
    }
}

// Stand-in for the DataMatrix .NET library (namespace DataMatrix), with the members src/Form1.LabelPrintingAndConstructor.cs
// uses. The symbol is encoded by the NuGet package ZXing.Net 0.16.11 (BarcodeFormat.DATA_MATRIX);
// the modules are drawn here with System.Drawing.
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;

namespace DataMatrix
{
    /// <summary>
    /// The encodation scheme of the data.
    /// </summary>
    public enum DmtxScheme
    {
        DmtxSchemeAscii
    }

    /// <summary>
    /// How a DataMatrix image is made.
    /// </summary>
    public class DmtxImageEncoderOptions
    {
        /// <summary>
        /// Background and quiet-zone colour.
        /// </summary>
        public Color BackColor { get; set; } = Color.White;

        /// <summary>
        /// Module colour.
        /// </summary>
        public Color ForeColor { get; set; } = Color.Black;

        /// <summary>
        /// The encodation scheme.
        /// </summary>
        public DmtxScheme Scheme { get; set; }
    }

    /// <summary>
    /// Encodes text as a square DataMatrix image.
    /// </summary>
    public class DmtxImageEncoder
    {
        /// <summary>
        /// Pixels per module side.
        /// </summary>
        private const int ModuleSizePixels = 5;

        /// <summary>
        /// Quiet zone around the symbol, in pixels.
        /// </summary>
        private const int MarginPixels = 10;

        /// <summary>
        /// Encodes the text with the scheme of the options into the smallest square symbol that
        /// holds it, drawn in the options' colours.
        /// </summary>
        /// <param name="_text">The text to encode.</param>
        /// <param name="_options">Colours and scheme.</param>
        public Bitmap EncodeImage(string _text, DmtxImageEncoderOptions _options)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.DATA_MATRIX,
                Options = new DatamatrixEncodingOptions
                {
                    Width = 0,
                    Height = 0,
                    Margin = 0,
                    SymbolShape = SymbolShapeHint.FORCE_SQUARE,
                    DefaultEncodation = Encodation.ASCII
                }
            };
            BitMatrix modules = writer.Encode(_text);

            var image = new Bitmap(modules.Width * ModuleSizePixels + 2 * MarginPixels,
                                   modules.Height * ModuleSizePixels + 2 * MarginPixels);
            using (var graphics = Graphics.FromImage(image))
            using (var foreBrush = new SolidBrush(_options.ForeColor))
            {
                graphics.Clear(_options.BackColor);
                for (var y = 0; y < modules.Height; y++)
                {
                    for (var x = 0; x < modules.Width; x++)
                    {
                        if (modules[x, y])
                        {
                            graphics.FillRectangle(foreBrush, MarginPixels + x * ModuleSizePixels, MarginPixels + y * ModuleSizePixels,
                                                   ModuleSizePixels, ModuleSizePixels);
                        }
                    }
                }
            }
            return image;
        }
    }
}

// Stands in for QrCode.Net (Gma.QrCodeNet.Encoding and .Windows.Render): QrEncoder hands the
// encoding to QRCoder, and GraphicsRenderer draws the module matrix as an image with System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Gma.QrCodeNet.Encoding;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }

    public class BitMatrix
    {
        private readonly bool[,] modules;

        public BitMatrix(bool[,] modules) { this.modules = modules; }

        /// <summary>
        /// Only Width is given here, the matrix being square; QrCode.Net's BitMatrix also has a
        /// Height.
        /// </summary>
        public int Width { get { return modules.GetLength(0); } }

        public bool this[int i, int j] { get { return modules[i, j]; } }
    }

    public class QrCode
    {
        public BitMatrix Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel level) { this.level = level; }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = new QrCode();
            try
            {
                // QRCoder's matrix carries a 4-module quiet zone on each side; the BitMatrix has none.
                QRCodeData data = new QRCodeGenerator().CreateQrCode(content, (QRCodeGenerator.ECCLevel)(int)level);
                int n = data.ModuleMatrix.Count - 8;
                bool[,] modules = new bool[n, n];
                for (int y = 0; y < n; y++)
                {
                    for (int x = 0; x < n; x++)
                    {
                        modules[x, y] = data.ModuleMatrix[y + 4][x + 4];
                    }
                }
                qrCode.Matrix = new BitMatrix(modules);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        public int ModuleSize { get; private set; }
        public QuietZoneModules QuietZoneModules { get; private set; }
    }

    public class GraphicsRenderer
    {
        private readonly FixedModuleSize size;

        public GraphicsRenderer(FixedModuleSize size) { this.size = size; }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            int module = size.ModuleSize;
            int quiet = (int)size.QuietZoneModules;
            int side = (matrix.Width + 2 * quiet) * module;
            using (Bitmap bitmap = new Bitmap(side, side))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        for (int y = 0; y < matrix.Width; y++)
                        {
                            if (matrix[x, y])
                            {
                                g.FillRectangle(Brushes.Black, (x + quiet) * module, (y + quiet) * module, module, module);
                            }
                        }
                    }
                }
                bitmap.Save(stream, imageFormat);
            }
            // The window reads the picture from this stream at once, so it starts at the picture.
            stream.Position = 0;
        }
    }
}

// Stand-in for QrCode.Net's Gma.QrCodeNet.Encoding, which the package registry does not serve.
// Only the members the program calls; the encoding itself is done by QRCoder.
using System.Collections;
using System.Collections.Generic;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel level)
        {
            this.level = level;
        }

        public QrCode Encode(string content)
        {
            using (var generator = new QRCodeGenerator())
            {
                QRCodeData data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), level.ToString()), false, false, QRCodeGenerator.EciMode.Default, -1);
                return new QrCode(new BitMatrix(data.ModuleMatrix));
            }
        }
    }

    public class QrCode
    {
        public BitMatrix Matrix { get; }

        public QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }
    }

    /// <summary>
    /// The square of modules, quiet zone included; [x, y] is true for a dark module.
    /// </summary>
    public class BitMatrix
    {
        private readonly List<BitArray> rows;

        public BitMatrix(List<BitArray> rows)
        {
            this.rows = rows;
        }

        public int Width => rows.Count;

        public bool this[int x, int y] => rows[y][x];
    }
}

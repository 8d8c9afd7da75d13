// Stand-in for ThoughtWorks.QRCode's QRCodeEncoder (no registry serves that package): the members
// MvcUpdate's GenerateQRCode uses, the QR code itself made by the QRCoder package.
using System;
using System.Drawing;
using System.Text;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { BYTE }
        public enum ERROR_CORRECTION { M }

        public ENCODE_MODE QRCodeEncodeMode { get; set; }
        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; } = 4;
        /// <summary>The QR version (1..40), which fixes the symbol's size.</summary>
        public int QRCodeVersion { get; set; } = 7;
        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        public Bitmap Encode(string content)
        {
            return Encode(content, Encoding.UTF8);
        }

        /// <summary>
        /// Data too long for QRCodeVersion throws IndexOutOfRangeException, as the callers expect.
        /// </summary>
        public Bitmap Encode(string content, Encoding encoding)
        {
            try
            {
                using (QRCodeGenerator generator = new QRCodeGenerator())
                using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M, encoding is UTF8Encoding, false, QRCodeGenerator.EciMode.Default, QRCodeVersion))
                using (QRCoder.QRCode code = new QRCoder.QRCode(data))
                    return code.GetGraphic(QRCodeScale, Color.Black, Color.White, true);
            }
            catch (QRCoder.Exceptions.DataTooLongException e)
            {
                throw new IndexOutOfRangeException(e.Message, e);
            }
        }
    }
}

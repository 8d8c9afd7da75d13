/*
 * Builds QR code images with the ThoughtWorks encoder and can stamp a logo file onto their centre.
 * GetQRCode encodes text as UTF-8 bytes, starting at version 5 and moving up one version each time
 * the encoder throws IndexOutOfRangeException. GetQRCodeWithLogo encodes at a fixed version 8 and
 * then passes the image to CombinImage. CombinImage loads the logo, resizes it through
 * KiResizeImage when either side differs from the target size, and draws it over the code in
 * place.
 */
using System;
using System.Web;
using ThoughtWorks.QRCode.Codec;
using System.Drawing;
using System.Text;

using System.IO;

namespace MvcUpdate.Models
{
    public class GenerateQRCode
    {
        public static Bitmap GetQRCode(String code, Int32  size )
        {


            QRCodeEncoder eq = new QRCodeEncoder();

            eq.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;


            eq.QRCodeScale = size;


            // Version 5 is the first one tried; each failure below raises it, so the text is tried
            // against versions 5 through 40, at most 36 encodes.
            eq.QRCodeVersion = 5;


            eq.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

            Bitmap bitmapresult;

            while (true)
            {
                try
                {
                    bitmapresult = eq.Encode(code, Encoding.UTF8);
                    break;
                }
                catch (IndexOutOfRangeException)
                {
                    if (eq.QRCodeVersion < 40)
                    {
                        eq.QRCodeVersion += 1;
                    }
                    else
                    {
                        // When even version 40 fails, a blank 100 by 100 bitmap is returned
                        // instead of an exception, so callers get an image with no code in it.
                        bitmapresult = new Bitmap(100, 100);
                        break;
                    }


                }
            }

            return bitmapresult;
        
        }

        public static Image GetQRCodeWithLogo( string code, string strLogo, int  nSize)
        {
            QRCodeEncoder eq = new QRCodeEncoder();

            eq.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;


            eq.QRCodeScale = nSize;


            // Unlike GetQRCode, this method keeps the version at 8 with no retry and calls Encode
            // without an explicit encoding.
            eq.QRCodeVersion = 8;

            eq.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

            Image img = eq.Encode(code);//绘制二维码
            System.IO.MemoryStream ms = new MemoryStream();
            img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);


            string simuatedDbLogoName = strLogo;
            MemoryStream ms1 = new MemoryStream();
            // The logo side is nSize*15 pixels, so nSize 4 gives a 60 by 60 logo; the image
            // returned is the same object as img, drawn on in place.
            return   CombinImage(img, simuatedDbLogoName, nSize*15);


        }
        /// <summary>
        /// LOGO水印
        /// </summary>
        /// <param name="imgBack">背景图片</param>
        /// <param name="destImg">水印图片路径</param>
        /// <returns>图片对象</returns>
        public static Image CombinImage(Image imgBack, string destImg, int nLogoSize)
        {
            System.Drawing.Image img = System.Drawing.Image.FromFile(destImg);        //照片图片        

            if (img.Height != nLogoSize || img.Width != nLogoSize)
            {
                System.Drawing.Image imgLogo = img;
                img = KiResizeImage(imgLogo, nLogoSize, nLogoSize, 0);
                imgLogo.Dispose();
            }

            Graphics g = System.Drawing.Graphics.FromImage(imgBack);
            g.DrawImage(imgBack, 0, 0, imgBack.Width, imgBack.Height);

            // Both offsets subtract half the logo width from half the code width, so a
            // 300-pixel-wide code with a 60-pixel logo places the logo at 120,120.
            g.DrawImage(img, imgBack.Width / 2 - img.Width / 2, imgBack.Width / 2 - img.Width / 2, img.Width, img.Height);
            g.Dispose();
            img.Dispose();

            System.GC.Collect();
            return imgBack;
        }

        public static System.Drawing.Image KiResizeImage(System.Drawing.Image bmp, int newW, int newH, int Mode)
        {
            try
            {
                System.Drawing.Image b = new Bitmap(newW, newH);
                Graphics g = Graphics.FromImage(b);

                // 插值算法的质量
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, new Rectangle(0, 0, newW, newH), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                g.Dispose();

                return b;
            }
            catch
            {
                // Any failure while resizing yields null rather than an exception.
                return null;
            }
        }
    }
}

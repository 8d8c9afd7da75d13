/*
 * Saves an uploaded image under a new GUID name in OutPath, writes a text- or logo-watermarked
 * copy named "<guid>_new<ext>" and optionally a thumbnail "<guid>_sml<ext>" built from the upload
 * stream, then deletes the original. upload and uploadPostFiles drive this sequence. They store
 * the GUID and extension in fields that the watermark and thumbnail steps read later, so OutPath,
 * IsAddType and the watermark settings must be set before either is called. The static UpImg and
 * UpImgPostFiles configure an instance with fixed folders, a logo and 50% opacity, and return the
 * two resulting file names. All file paths go through HttpContext.Current, so the class works only
 * inside a request.
 */
#region NameSpace

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using Lantero.Common.DBAccess.DB;
using Lantero.Common.FilterString;

#endregion

namespace NorneLio
{
    /// <summary>
    /// 图片上传并添加水印
    /// </summary>
    public class ImageModification : System.Web.UI.Page
    {
        #region 私有属性

        /// <summary>
        /// This is the source file that AddImgWaterMark reads, and overwrites when it is given no
        /// target path. The upload methods set it to the saved original.
        /// </summary>
        private string modifyImagePath;

        private string drawedImagePath;

        /// <summary>
        /// Subtracted from the image width to get the logo's left edge, so it is the distance from
        /// the right border to where the logo starts, not the gap after it.
        /// </summary>
        private int rightSpace;

        /// <summary>
        /// Subtracted from the image height to get the logo's top edge, in the same way that
        /// rightSpace is used for the horizontal position.
        /// </summary>
        private int bottoamSpace;

        /// <summary>
        /// A virtual folder such as "/images/house/". File names are appended to it directly, so it
        /// is given with a trailing slash for EndSmallPicPathAndName to form a valid path.
        /// </summary>
        private string outPath;

        /// <summary>
        /// Watermark opacity as a percentage, default 70. AddImgWaterMark turns it into the logo's
        /// alpha scale.
        /// </summary>
        private int lucencyPercent = 70;

        /// <summary>
        /// Filled during upload through Filexetion and read afterwards by the thumbnail methods,
        /// which therefore run only after the upload step.
        /// </summary>
        private string fileexetion;

        /// <summary>
        /// The GUID base name is assigned during upload, and the thumbnail file name is built from
        /// it.
        /// </summary>
        private string newfilename;

        private string olduploadpath;

        private FileUpload fileupload;

        /// <summary>
        /// A value of 1 selects the text watermark; any other value selects the image watermark.
        /// </summary>
        private int isAddType = 1;

        private string addWaterText = "";

        private bool isNeedSmallPic = false;

        private string endPicPathAndName;

        private string endSmallPicPathAndName;

        /// <summary>
        /// File name only, without folder, of the watermarked result, in the form
        /// "&lt;guid&gt;_new&lt;ext&gt;".
        /// </summary>
        private string endPicName;

        /// <summary>
        /// Thumbnail file name "&lt;guid&gt;_sml&lt;ext&gt;", assigned only when a thumbnail is
        /// produced.
        /// </summary>
        private string endSmallPicName;
        #endregion

        #region 属性

        /// <summary>
        /// 是否需要小图片
        /// </summary>
        public bool IsNeedSmallPic
        {
            get { return isNeedSmallPic; }
            set { isNeedSmallPic = value; }
        }
        /// <summary>
        /// 文字水印还是图片水印，1：文字水印 2：图片水印
        /// </summary>
        public int IsAddType
        {
            get { return isAddType; }
            set { isAddType = value; }
        }
        /// <summary>
        /// 文字水印：文字水印
        /// </summary>
        public string AddWaterText
        {
            get { return addWaterText; }
            set { addWaterText = value; }
        }
        /// <summary>
        /// 水印加图添加完成后的路径和名称
        /// </summary>
        public string EndPicPathAndName
        {
            get { return endPicPathAndName; }
            set { endPicPathAndName = value; }
        }
        /// <summary>
        /// 小图片全路径和图片名
        /// </summary>
        public string EndSmallPicPathAndName
        {
            get { return endSmallPicPathAndName; }
            set { endSmallPicPathAndName = value; }
        }
        /// <summary>
        /// 水印加图添加完成后的名称
        /// </summary>
        public string EndPicName
        {
            get { return endPicName; }
            set { endPicName = value; }
        }
        /// <summary>
        /// 小图片名称
        /// </summary>
        public string EndSmallPicName
        {
            get { return endSmallPicName; }
            set { endSmallPicName = value; }
        }
        /// <summary>
        /// 新文件名无后缀
        /// </summary>
        public string Newfilename
        {
            get { return newfilename; }
            set { newfilename = value; }
        }
        /// <summary>
        /// 扩展名
        /// </summary>
        public string Filexetion
        {
            get { return fileexetion; }
            set { fileexetion = value; }
        }
        /// <summary>
        /// 上传原始图片路径(全路径)
        /// </summary>
        public string Olduploadpath
        {
            get { return olduploadpath; }
            set { olduploadpath = value; }
        }

        /// <summary>
        /// FileUpload控件
        /// </summary>
        public FileUpload Fileupload
        {
            set { fileupload = value; }
            get { return fileupload; }
        }

        /// <summary>
        /// 原始图片呢
        /// </summary>
        private string ModifyImagePath
        {
            set { modifyImagePath = value; }
            get { return modifyImagePath; }
        }
        /// <summary>
        /// 水印图片
        /// </summary>
        public string DrawedImagePath
        {
            set { drawedImagePath = value; }
            get { return drawedImagePath; }
        }
        /// <summary>
        /// 水印图片的离原始图片右侧空白位置
        /// </summary>
        public int RightSpace
        {
            set { rightSpace = value; }
            get { return rightSpace; }
        }
        /// <summary>
        /// 水印图片的离原始图片底部空白位置
        /// </summary>
        public int BottoamSpace
        {
            set { bottoamSpace = value; }
            get { return bottoamSpace; }
        }
        /// <summary>
        /// 水印透明度
        /// </summary>
        public int LucencyPercent
        {
            get { return lucencyPercent; }
            set
            {
                // Out-of-range values are silently ignored and the previous value is kept, so
                // setting 150 leaves the default 70 in place.
                if (value >= 0 && value <= 100) lucencyPercent = value;
            }
        }
        /// <summary>
        /// 输出路径
        /// </summary>
        public string OutPath
        {
            set { outPath = value; }
            get { return outPath; }
        }
        #endregion

        #region 外调函数

        /// <summary>
        /// 上传图片并添加水印
        /// </summary>
        public bool upload()
        {
            try
            {
                // Fileupload must be assigned beforehand, because the control's posted file is the
                // source for both the saved file and the thumbnail.
                FileUpload fu = fileupload;

                //扩展名
                string fileexe = Path.GetExtension(fu.PostedFile.FileName).ToLower();
                // Returns false without saving anything when the lowercased extension of the
                // client file name is not a listed image type. The check looks at the name, not
                // the content.
                if (!IsImageExtension(fileexe)) return false;
                //新文件名
                string newfilename = System.Guid.NewGuid().ToString();

                // The local GUID shadows the field and is pushed into it through the property, so
                // that the thumbnail step later sees the same base name.
                Newfilename = newfilename;
                Filexetion = fileexe;

                //上传原始图片路径(全路径)
                string olduploadpath = HttpContext.Current.Server.MapPath(outPath) + newfilename + fileexe;

                //上传图片
                fu.PostedFile.SaveAs(olduploadpath);
                Olduploadpath = olduploadpath;//赋值
                // All derived files share the GUID: the original is "<guid>.jpg", the watermarked
                // copy "<guid>_new.jpg" and the thumbnail "<guid>_sml.jpg".
                endPicName = newfilename + "_new" + fileexe;

                //生成水印图片
                //全路径和名称
                string NewPath = HttpContext.Current.Server.MapPath(outPath) + endPicName;
                ModifyImagePath = Olduploadpath;
                // Both watermark methods read the saved original from disk, which is why SaveAs
                // must come first.
                if (isAddType == 1) AddTextWaterMark(NewPath);
                else AddImgWaterMark(NewPath);
                //生成小图片
                if (isNeedSmallPic == true)
                {
                    // The thumbnail is decoded from the upload stream rather than from the
                    // watermarked file, so it carries no watermark. The original file is deleted
                    // only after both derived files exist.
                    GetSmallImg();
                }

                //删除原始图片
                DelOldImg();

                return true;

            }
            catch (Exception ex)
            {
                // Failures surface to the caller as a new Exception with the original message. A
                // false return is reserved for a rejected extension.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 上传截取的图片并添加水印
        /// </summary> 
        public bool uploadPostFiles(HttpPostedFile hpf, int newimgW, int newimgH)
        {
            try
            { //扩展名
                // Follows the same flow as upload, but reads from a raw HttpPostedFile and lets
                // the caller set the thumbnail size.
                string fileexe = Path.GetExtension(hpf.FileName).ToLower();
                if (!IsImageExtension(fileexe)) return false;
                //新文件名
                string newfilename = System.Guid.NewGuid().ToString();

                Newfilename = newfilename;
                Filexetion = fileexe;

                //上传原始图片路径(全路径)
                string olduploadpath = HttpContext.Current.Server.MapPath(outPath) + newfilename + fileexe;

                //上传图片
                hpf.SaveAs(olduploadpath);
                Olduploadpath = olduploadpath;//赋值
                endPicName = newfilename + "_new" + fileexe;

                //生成水印图片
                //全路径和名称
                string NewPath = HttpContext.Current.Server.MapPath(outPath) + endPicName;
                ModifyImagePath = Olduploadpath;
                if (isAddType == 1) AddTextWaterMark(NewPath);
                else AddImgWaterMark(NewPath);

                //生成小图片
                if (isNeedSmallPic == true)
                {
                    // newimgW and newimgH pass through to GetPostFilesSmallImg, which uses them as
                    // given only when neither equals 150.
                    GetPostFilesSmallImg(hpf, newimgW, newimgH);
                }

                //删除原始图片
                DelOldImg();

                return true;

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 判断扩展名是否为支持的图片格式
        /// </summary>
        private static bool IsImageExtension(string ext)
        {
            // The extension is expected lowercased and with its dot, as Path.GetExtension followed
            // by ToLower produces; ".JPG" would not match otherwise.
            switch (ext)
            {
                case ".jpg":
                case ".jpeg":
                case ".gif":
                case ".png":
                case ".bmp":
                case ".tif":
                case ".wmf":
                case ".ico":
                    return true;
            }
            return false;
        }

        #region 添加水印  生成新图
        /// <summary>
        /// 文字水印
        /// </summary>
        /// <param name="newPath">新图片的全路径</param>
        protected void AddTextWaterMark(string newPath)
        {
            // Reads the saved original, draws AddWaterText at (10,10) in 20-point blue Verdana,
            // and saves the result to newPath. An empty AddWaterText adds nothing visible.
            System.Drawing.Image image = System.Drawing.Image.FromFile(Olduploadpath);
            Graphics gh = Graphics.FromImage(image);
            gh.DrawImage(image, 0, 0, image.Width, image.Height);
            //设置字体样式
            Font font = new Font("Verdana", 20);
            Brush brush = new SolidBrush(Color.Blue);
            string text = AddWaterText;
            //设置文字左上角坐标
            gh.DrawString(text, font, brush, 10, 10);
            gh.Dispose();
            brush.Dispose();
            //保存为新图
            image.Save(newPath);
            // Disposing the image releases the lock that Image.FromFile holds on the original,
            // which DelOldImg deletes afterwards.
            image.Dispose();
        }
        /// <summary>
        /// 图片水印 
        /// </summary>
        protected void AddImgWaterMark(string newPath)
        {
            System.Drawing.Image myimage = null;
            System.Drawing.Image addimg = null;
            System.Drawing.Graphics gh = null;
            try
            {
                // ModifyImagePath must already point to the saved original. DrawedImagePath is a
                // virtual path that is mapped to the logo file.
                myimage = System.Drawing.Image.FromFile(ModifyImagePath);
                addimg = System.Drawing.Image.FromFile(HttpContext.Current.Server.MapPath(DrawedImagePath));
                //创建一个绘图图面
                gh = System.Drawing.Graphics.FromImage(myimage);
                //在制定位置绘制图像的指定部分，该矩形定义为从选定对象左上角的像素数量起，包含在其中的原始图像的矩形
                int posX = myimage.Width - rightSpace;
                int posY = myimage.Height - BottoamSpace;

                // The color matrix is the identity except for the alpha row, which scales logo
                // opacity: LucencyPercent 50 gives an alpha factor of 0.5, halving every logo
                // pixel's alpha.
                float[][] colorMatrixElements =  {    
				new float[]{1.0f,  0.0f,  0.0f,  0.0f, 0.0f},
                new float[]{0.0f,  1.0f,  0.0f,  0.0f, 0.0f},
                new float[]{0.0f,  0.0f,  1.0f,  0.0f, 0.0f},
                new float[]{0.0f,  0.0f,  0.0f,  LucencyPercent/100f, 0.0f},
                new float[]{0.0f,  0.0f,  0.0f,  0.0f, 1.0f}};

                System.Drawing.Imaging.ColorMatrix imageColorMatrix = new System.Drawing.Imaging.ColorMatrix(colorMatrixElements);

                System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();

                imageAttributes.SetColorMatrix(imageColorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);//画水印
                // Draws the whole logo at its natural size into the destination rectangle; any
                // part past the image edge is clipped.
                gh.DrawImage(addimg, new Rectangle(posX, posY, addimg.Width, addimg.Height), 0, 0, addimg.Width, addimg.Height, GraphicsUnit.Pixel, imageAttributes);

                //读取原始图片格式
                FileInfo fi = new FileInfo(ModifyImagePath);
                // Defaults to GIF for an extension not listed.
                System.Drawing.Imaging.ImageFormat imgfmt = ImageFormat.Gif;
                // Re-encodes in the format that matches the original's extension. Any unlisted
                // extension stays at the GIF default set above.
                switch (fi.Extension.ToLower())
                {
                    case ".jpeg":
                    case ".jpg":
                        imgfmt = ImageFormat.Jpeg;
                        break;
                    case ".gif":
                        imgfmt = ImageFormat.Gif;
                        break;
                    case ".png":
                        imgfmt = ImageFormat.Png;
                        break;
                    case ".bmp":
                        imgfmt = ImageFormat.Bmp;
                        break;
                    case ".tif":
                        imgfmt = ImageFormat.Tiff;
                        break;
                    case ".wmf":
                        imgfmt = ImageFormat.Wmf;
                        break;
                    case ".ico":
                        imgfmt = ImageFormat.Icon;
                        break;
                }

                //保存为图片流
                MemoryStream fileStream = new MemoryStream();
                // Encoding to memory first lets both images be disposed before writing. That
                // releases the file lock Image.FromFile holds, so the original path can be deleted
                // and recreated when newPath is empty.
                myimage.Save(fileStream, imgfmt);
                Byte[] bytes = fileStream.ToArray();



                myimage.Dispose();
                addimg.Dispose();
                gh.Dispose();
                //保存到新的路径，去除原始文件
                FileStream photofileStream = null;
                // An empty newPath means the original is overwritten in place; otherwise the
                // original is left for DelOldImg.
                if (newPath == null || newPath == "")
                {
                    System.IO.File.Delete(ModifyImagePath);
                    photofileStream = new System.IO.FileStream(ModifyImagePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                }
                else
                {
                    photofileStream = new System.IO.FileStream(newPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                }
                if (photofileStream != null)
                {
                    photofileStream.Write(bytes, 0, bytes.Length);
                    photofileStream.Close();
                }
            }
            finally
            {
                //释放资源
                try
                {
                    // Disposal is repeated here for the early-exit path. The empty catch absorbs
                    // errors such as null references when a load failed before all three objects
                    // were assigned.
                    addimg.Dispose();
                    myimage.Dispose();
                    gh.Dispose();
                }
                catch
                {
                }
            }
        }
        #endregion

        #region 删除原始图片
        protected void DelOldImg()
        {
            // The existence check means a repeated call does nothing once the file is gone.
            if (System.IO.File.Exists(Olduploadpath))
            {
                System.IO.File.Delete(Olduploadpath);
            }
        }
        #endregion
        /// <summary>
        /// 生成裁剪上传的小图片
        /// </summary>
        protected void GetPostFilesSmallImg(HttpPostedFile hfp, int newimgW, int newimgH)
        {
            //使用原始bmp对象全图缩放输出到格式为img的thumbnailImg对象
            hfp.InputStream.Position = 0;
            // The stream position is reset first because earlier reads, such as Image.FromStream
            // in UpImgPostFiles, may have moved it.
            using (System.Drawing.Image bmpx = System.Drawing.Image.FromStream(hfp.InputStream))
            {
                //取得原始bmpx图片的宽高
                decimal srcwidth = bmpx.Width, srcheight = bmpx.Height;              //原始图像的宽高

                int neww, newh;
                // The requested size is used exactly only when neither side is 150. If either side
                // is 150, the image is fitted into a 150-pixel box that keeps its aspect: a
                // 1200x800 source gives 150x100, a 600x900 source gives 100x150, and a request of
                // 300x200 gives exactly 300x200.
                if (newimgH != 150 && newimgW != 150)
                {
                    neww = newimgW;
                    newh = newimgH;
                }
                else
                {
                    //缩放图片的宽高
                    if (srcwidth > srcheight)
                    {
                        neww = 150;
                        // Decimal arithmetic keeps the ratio fractional until the cast, which
                        // truncates: 801/1200·150 = 100.125 becomes 100.
                        newh = (int)(srcheight / srcwidth * 150);
                    }
                    else
                    {
                        newh = 150;
                        neww = (int)(srcwidth / srcheight * 150);
                    }
                }


                System.Drawing.Image imgth = bmpx.GetThumbnailImage(neww, newh, null, System.IntPtr.Zero);             //缩放获得图片

                Bitmap bmth = new Bitmap(imgth);
                Graphics g = Graphics.FromImage(bmth);

                // Saved with the JPEG encoder whatever the name's extension, so a .png upload
                // yields JPEG bytes in a "_sml.png" file.
                bmth.Save(HttpContext.Current.Server.MapPath(outPath) + newfilename + "_sml" + fileexetion, System.Drawing.Imaging.ImageFormat.Jpeg);
                endSmallPicName = newfilename + "_sml" + fileexetion;
                // EndSmallPicPathAndName is the virtual path, OutPath plus the name, while
                // EndSmallPicName is the bare name.
                endSmallPicPathAndName = outPath + endSmallPicName;
            }
        }

        /// <summary>
        /// 生成小图片
        /// </summary>
        protected void GetSmallImg()
        {
            // Uses the same 150-pixel fit as the fixed branch of GetPostFilesSmallImg, but reads
            // from the Fileupload control's stream, which UpImg has already decoded once.
            fileupload.PostedFile.InputStream.Position = 0;
            using (System.Drawing.Image bmpx = System.Drawing.Image.FromStream(fileupload.PostedFile.InputStream))
            {
                //取得原始bmpx图片的宽高
                decimal srcwidth = bmpx.Width, srcheight = bmpx.Height;              //原始图像的宽高

                //缩放图片的宽高
                int neww, newh;
                if (srcwidth > srcheight)
                {
                    neww = 150;
                    newh = (int)(srcheight / srcwidth * 150);
                }
                else
                {
                    newh = 150;
                    neww = (int)(srcwidth / srcheight * 150);
                }

                //缩放获得图片
                System.Drawing.Image imgth = bmpx.GetThumbnailImage(neww, newh, null, System.IntPtr.Zero);
                Bitmap bmth = new Bitmap(imgth);
                //取得gs对象
                Graphics g = Graphics.FromImage(bmth);

                //设置图像大小并保存
                bmth.Save(HttpContext.Current.Server.MapPath(outPath) + newfilename + "_sml" + fileexetion, System.Drawing.Imaging.ImageFormat.Jpeg);
                endSmallPicName = newfilename + "_sml" + fileexetion;
                endSmallPicPathAndName = outPath + endSmallPicName;
            }
        }
        #region 非缩放函数
        /// <summary>
        /// 上传图片
        /// </summary>
        /// <param name="fup">FileUpload对象</param>
        /// <param name="logohieght">添加的水印图片高度</param>
        /// <param name="logowidth">添加的水印图片宽度</param>
        /// <returns>集合
        /// 注：①生成的两个名称
        /// </returns>
        public static ArrayList UpImg(FileUpload fup, int logohieght, int logowidth)
        {
            ArrayList itemvalue = new ArrayList();

            // 如果文件存在，并且内容类型为jpeg/gif/bmp
            if (fup.HasFile)
            {
                string ssctype = fup.PostedFile.ContentType;
                // Each content type is wrapped in '@' on both sides, so only whole entries match
                // and a partial type such as "image/p" is rejected. This checks the
                // browser-reported type, and upload later checks the extension as well.
                if ("@image/pjpeg@image/jpeg@image/gif@image/bmp@image/x-png@image/png@".IndexOf("@" + ssctype + "@") == -1) return itemvalue;
                // A zero-length post returns the empty list before any decoding happens.
                if (fup.PostedFile.ContentLength == 0) return itemvalue;

                //获取图片流  
                Stream sstm = fup.PostedFile.InputStream;

                //生成System.Drawing.Image实例
                System.Drawing.Image sphoto = System.Drawing.Image.FromStream(sstm);
                //获得sphoto的宽高
                int longtheWidth = sphoto.Width;
                // The dimensions are read only to choose the offsets below. An image narrower than
                // logowidth gets RightSpace 1; otherwise RightSpace equals logowidth, so the
                // logo's right edge meets the image's. Height is handled the same way with
                // logohieght.
                int longtheHeight = sphoto.Height;

                //为ImageModification赋值
                ImageModification imageModify = new ImageModification();
                //输出路径
                imageModify.OutPath = "/images/house/";

                //添加图片水印
                //水印文字--如果是文字，那么是抬头，text
                imageModify.IsAddType = 2;//1：文字水印 2：图片水印

                //水印图片
                imageModify.DrawedImagePath = "/images/upimg/logo.gif";
                //水印图片的离原始图片右侧空白位置

                if (longtheWidth < logowidth)
                    imageModify.RightSpace = 1;
                else imageModify.RightSpace = logowidth;
                //水印图片的离原始图片底部空白位置
                if (longtheHeight < logohieght)
                    imageModify.BottoamSpace = 1;
                else imageModify.BottoamSpace = logohieght;
                //透明度
                imageModify.LucencyPercent = 50;

                //指定上传文件的FileUpload控件  
                imageModify.Fileupload = fup;
                // Enabling the thumbnail makes sure both returned names are filled.
                imageModify.IsNeedSmallPic = true;

                // On success the list holds two file names, the watermarked one first and the
                // thumbnail second. Without a file, or with a rejected type or extension, the list
                // is empty. Exceptions from upload propagate to the caller.
                if (imageModify.upload() == true)
                {
                    itemvalue.Add(imageModify.EndPicName);
                    itemvalue.Add(imageModify.EndSmallPicName);
                }
            }
            return itemvalue;
        }

        /// <summary>
        /// 用于裁剪方式上传生成图片
        /// </summary>
        /// <param name="fup">HTML上POST过来的值，需要自行创建，如HttpPostedFile fup = Request.Files["vailImage"];</param>
        /// <param name="logohieght">添加的水印图片高度</param>
        /// <param name="logowidth">添加的水印图片宽度</param>
        /// <param name="newimgW">裁剪后的图片宽度</param>
        /// <param name="newimgH">裁剪后的图片高度</param>
        /// <returns></returns>
        public static ArrayList UpImgPostFiles(HttpPostedFile fup, int logohieght, int logowidth, int newimgW, int newimgH)
        {
            ArrayList itemvalue = new ArrayList();
            // There is no HasFile check on this path, so fup must be a real posted file.
            string ssctype = fup.ContentType;
            if ("@image/pjpeg@image/jpeg@image/gif@image/bmp@image/x-png@image/png@".IndexOf("@" + ssctype + "@") == -1) return itemvalue;
            if (fup.ContentLength == 0) return itemvalue;

            //获取图片流  
            Stream sstm = fup.InputStream;

            //生成System.Drawing.Image实例
            System.Drawing.Image sphoto = System.Drawing.Image.FromStream(sstm);
            //获得sphoto的宽高
            int longtheWidth = sphoto.Width;
            int longtheHeight = sphoto.Height;

            //为ImageModification赋值
            ImageModification imageModify = new ImageModification();
            //输出路径
            imageModify.OutPath = "/images/News/";

            //添加图片水印
            //水印文字--如果是文字，那么是抬头，text
            imageModify.IsAddType = 2;//1：文字水印 2：图片水印

            //水印图片
            imageModify.DrawedImagePath = "/images/upimg/logo.gif";
            //水印图片的离原始图片右侧空白位置

            if (longtheWidth < logowidth)
                imageModify.RightSpace = 1;
            else imageModify.RightSpace = logowidth;
            //水印图片的离原始图片底部空白位置
            if (longtheHeight < logohieght)
                imageModify.BottoamSpace = 1;
            else imageModify.BottoamSpace = logohieght;
            //透明度
            imageModify.LucencyPercent = 50;

            // Fileupload is never assigned on this path; uploadPostFiles works from the
            // HttpPostedFile directly.
            imageModify.IsNeedSmallPic = true;

            // Returns the same two-name list as UpImg, with the files stored under /images/News/.
            if (imageModify.uploadPostFiles(fup, newimgW, newimgH))
            {
                itemvalue.Add(imageModify.EndPicName);
                itemvalue.Add(imageModify.EndSmallPicName);
            }

            return itemvalue;
        }
        #endregion
    }
}

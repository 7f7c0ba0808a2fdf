/*
 * Provides file helpers for a WPF client. It makes resized and re-encoded copies of images under
 * the resource folder, copies other attachments, and reads and deletes text files. It also maps
 * extensions to icons and categories, opens files in a viewer window or with the shell, reports
 * sizes and deletes week-old logs. Image work runs in sequence: GenerateThumbnail or
 * GetAttachedThumbnail picks a GUID-named target, GetCompressImage works out canvas size and
 * JPEG-style quality, and CompressImage draws and saves. The fields thumbnailPath, sizeRate,
 * dstWidth and dstHeight are shared instance state that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Media.Imaging;
using DaldaNex.BaseClass;
using System.Drawing.Imaging;

namespace DaldaNex.Helper
{
    public class FilesHelper
    {
        private static FilesHelper instance;
        /// <summary>
        /// Lazily creates one shared instance on first read and returns that same object on every
        /// later read.
        /// </summary>
        public static FilesHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FilesHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Dereferences Global.MainWindow, so the main window must be assigned before the first use
        /// of Instance.
        /// </summary>
        public FilesHelper()
        {
            Global.MainWindow.Closed += new EventHandler(MainWindow_Closed);
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 压缩图片尺寸系数
        /// </summary>
        private double sizeRate = 1.0;

        #region UpLoad and DownLoad file
        public enum UpLoadType
        {
            Bullietin = 0,  //公告
            Sheet = 1   //贴子
        }
        #endregion

        /// <summary>
        /// Holds the path produced by the most recent GenerateThumbnail or GetAttachedThumbnail
        /// call. Both reset it to empty first, so after an empty source Thumbnail reads empty.
        /// </summary>
        private string thumbnailPath = string.Empty;
        /// <summary>
        /// 获取缩略图
        /// </summary>
        public string Thumbnail
        {
            get { return thumbnailPath; }
        }

        /// <summary>
        /// Canvas size computed by GetCompressImage and passed to CompressImage; only meaningful
        /// right after a compression call.
        /// </summary>
        private double dstHeight;
        private double dstWidth;
        /// <summary>
        /// 压缩文件，生成缩略图
        /// </summary>
        /// <param name="source">图片完整路径</param>
        public string GenerateThumbnail(string source)
        {
            thumbnailPath = string.Empty;

            if (string.IsNullOrEmpty(source))
            {
                return thumbnailPath;
            }

            // ResourceDir is joined by plain concatenation, so it has to end with a path separator
            // for this folder to land inside it.
            string desPath = Global.ResourceDir + @"ywmsg\images\";
            if (!Directory.Exists(desPath))
            {
                Directory.CreateDirectory(desPath);
            }

            // A fresh GUID name keeps successive thumbnails from overwriting each other; the
            // source extension is kept on the copy.
            thumbnailPath = desPath + Guid.NewGuid().ToString() + Path.GetExtension(source);
            // The boolean result is not checked, so the path is returned whenever a non-empty
            // source was given.
            GetCompressImage(source, thumbnailPath);

            return thumbnailPath;
        }

        /// <summary>
        /// Same flow as GenerateThumbnail but into the attaches folder. Only the exact,
        /// case-sensitive type "image" is resized; every other type is copied byte for byte. A null
        /// type throws at the Equals call.
        /// </summary>
        public string GetAttachedThumbnail(string source, string type)
        {
            thumbnailPath = string.Empty;

            if (string.IsNullOrEmpty(source))
            {
                return thumbnailPath;
            }

            string desPath = Global.ResourceDir + @"ywmsg\attaches\";
            if (!Directory.Exists(desPath))
            {
                Directory.CreateDirectory(desPath);
            }

            thumbnailPath = desPath + Guid.NewGuid().ToString() + Path.GetExtension(source);
            if (type.Equals("image"))
            {
                GetCompressImage(source, thumbnailPath);
            }
            else
            {
                File.Copy(source, thumbnailPath);
            }

            return thumbnailPath;
        }

        /// <summary>
        /// 压缩文件到指定目录
        /// </summary>
        private bool GetCompressImage(string sourceFile, string targetFile)
        {
            if (string.IsNullOrEmpty(sourceFile))
            {
                return false;
            }

            bool ret = true;
            // The loaded image is handed to CompressImage, which disposes it in its finally block,
            // so it is not disposed here.
            System.Drawing.Image tmpImage = System.Drawing.Image.FromFile(sourceFile);

            // Scales width down to at most 100 pixels while keeping aspect ratio. A 400x300 image
            // gives sizeRate 4 and a 100x75 canvas. An 80x60 image keeps sizeRate 1 and stays
            // 80x60.
            sizeRate = 1.0;
            if (tmpImage.Width > 100)
            {
                sizeRate = tmpImage.Width / 100d;
            }
            dstWidth = tmpImage.Width / sizeRate;
            dstHeight = tmpImage.Height;
            dstHeight = dstHeight / sizeRate;

            using (FileStream filestream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // File length in kilobytes. Files larger than 10*sizeRate KB get quality
                // 100*(10*sizeRate)/length, so bigger files get lower quality. Example: a 400x300
                // image of 80 KB has threshold 40 KB, giving quality 50. The int cast truncates.
                double length = filestream.Length / 1024d;
                double compressRate = 100;
                if (length > 10 * sizeRate)
                {
                    compressRate = length / (10 * sizeRate);
                    compressRate = (1 / compressRate) * 100;
                }

                string imgName = Path.GetFileName(sourceFile);
                // Uses the text after the last dot, upper-cased. JPG becomes JPEG to match the
                // description GDI+ gives its JPEG encoder.
                string type = imgName.Substring(imgName.LastIndexOf(".") + 1).ToUpper();
                if (type == "JPG")
                {
                    type = "JPEG";
                }

                ret = CompressImage(tmpImage, targetFile, dstHeight, dstWidth, type, (int)compressRate);
            }

            return ret;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        public Boolean CompressImage(System.Drawing.Image soureImage, string dFile, double dHeight, double dWidth, string type, int flag)
        {
            ImageFormat tFormat = soureImage.RawFormat;

            double tWidth = 0;
            double tHeight = 0;
            System.Drawing.Size imgISize = new System.Drawing.Size(soureImage.Width, soureImage.Height);
            // When the source is larger than the target, it is fitted inside dWidth x dHeight with
            // its aspect kept, by comparing cross products. Example: a 400x300 source into 100x75
            // gives 30000 vs 30000, which takes the else branch: tHeight 75 and tWidth 400*75/300
            // = 100. Otherwise the source is drawn at its own size.
            if (imgISize.Width > dHeight || imgISize.Width > dWidth)
            {
                if (imgISize.Width * dHeight > imgISize.Height * dWidth)
                {
                    tWidth = dWidth;
                    tHeight = dWidth * imgISize.Height / imgISize.Width;
                }
                else
                {
                    tHeight = dHeight;
                    tWidth = imgISize.Width * dHeight / imgISize.Height;
                }
            }
            else
            {
                tWidth = imgISize.Width;
                tHeight = imgISize.Height;
            }

            // The canvas is always dWidth x dHeight, truncated to whole pixels and filled with
            // WhiteSmoke, so a drawn image smaller than the canvas leaves a border.
            System.Drawing.Bitmap TransformedImage = new System.Drawing.Bitmap((int)dWidth, (int)dHeight);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(TransformedImage);
            g.Clear(System.Drawing.Color.WhiteSmoke);
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            // Centers the scaled image by offsetting it half the leftover width and height.
            g.DrawImage(soureImage, new System.Drawing.Rectangle((int)((dWidth - tWidth) / 2), (int)((dHeight - tHeight) / 2), (int)tWidth, (int)tHeight), 0, 0, soureImage.Width, soureImage.Height, System.Drawing.GraphicsUnit.Pixel);
            g.Dispose();

            bool result = true;
            ImageFormat format = tFormat;
            // The parameterless EncoderParameters has one slot, which is filled with the quality
            // value from flag.
            System.Drawing.Imaging.EncoderParameters encoderParams = new EncoderParameters();
            long[] quality = new long[1];
            quality[0] = flag;
            EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            encoderParams.Param[0] = encoderParam;
            try
            {
                System.Drawing.Imaging.ImageCodecInfo[] arrayICI = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
                System.Drawing.Imaging.ImageCodecInfo jpegICI = null;
                // Takes the first installed encoder whose FormatDescription equals type exactly;
                // the comparison is case-sensitive.
                for (int i = 0; i < arrayICI.Length; i++)
                {
                    if (arrayICI[i].FormatDescription.Equals(type))
                    {
                        jpegICI = arrayICI[i];
                        break;
                    }
                }

                if (jpegICI != null)
                {
                    TransformedImage.Save(dFile, jpegICI, encoderParams);
                }
                else
                {
                    // With no matching encoder, saves in the source's original raw format, and the
                    // quality setting is not applied.
                    TransformedImage.Save(dFile, format);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Info("Compress file failed, Msg: " + ex.Message);
                result = false;
            }
            finally
            {
                // Disposes the caller's source image as well as the canvas, so callers must not
                // use soureImage after this returns.
                soureImage.Dispose();
                TransformedImage.Dispose();
            }

            return result;
        }

        /// <summary>
        /// 此函数只能读取文本文件中的内容
        /// </summary>
        public static String ReadContentToString(String path, bool isDelete = true)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return "";
                }
                string content;
                StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read), System.Text.Encoding.UTF8);
                content = sr.ReadToEnd().ToString();
                sr.Close();

                if (isDelete)
                {
                    // Deletion happens only after the content was read and the reader closed.
                    File.Delete(path);
                }

                return content;
            }
            catch (Exception ex)
            {
                Global.Log.Error("Read file failed, path: " + path);
                Global.Log.Error("Read file failed, cause: " + ex.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// Takes an extension without the dot and matches it case-insensitively. siteoforigin URIs
        /// resolve against the application's launch location, so the Photo folder must sit beside
        /// the executable. Unlisted types, pptx included, get the generic icon.
        /// </summary>
        public static BitmapImage GetFileIcon(String fileType)
        {
            string lowerType = fileType.ToLower();
            BitmapImage img;
            if (lowerType == "xls" || lowerType == "xlsx")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/excel.png"));
            }
            else if (lowerType == "doc" || lowerType == "docx")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/word.png"));
            }
            else if (lowerType == "exe")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/exe.png"));
            }
            else if (lowerType == "ppt")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/ppt.png"));
            }
            else if (lowerType == "zip" || lowerType == "rar")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/zip.png"));
            }
            else if (lowerType == "caf" || lowerType == "wav")
            {
                // Audio types caf and wav use an icon from the IM folder rather than the message
                // folder.
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/IM/avi2.png"));
            }
            else if (lowerType == "mp4")
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/IM/mov2.png"));
            }
            else
            {
                img = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/message/other.png"));
            }

            return img;
        }

        /// <summary>
        /// Matches exactly the three extensions that GetFileIcon gives media icons.
        /// </summary>
        public static bool IsVideoOrMusic(String fileType)
        {
            string lowerType = fileType.ToLower();
            return lowerType == "caf" || lowerType == "wav" || lowerType == "mp4";
        }

        public static bool IsImage(String fileName)
        {
            // The text after the last dot is compared case-insensitively. A name with no dot is
            // compared whole, because LastIndexOf returns -1 and Substring starts at 0.
            string type = fileName.Substring(fileName.LastIndexOf(".") + 1).ToUpper();
            if (type.Equals("JPG") || type.Equals("JPEG") || type.Equals("PNG") || type.Equals("BMP"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows jpg, jpeg, png and ico files as "image", caf and wav as "voice", and mp4 as
        /// "video", each in a modal ViewWindow with one attachment. This image list differs from
        /// IsImage, taking ico but not bmp. Other files go to the shell, which opens their
        /// associated program. Errors are logged and not rethrown.
        /// </summary>
        public static void OpenFile(string filePath)
        {
            try
            {
                string type = filePath.Substring(filePath.LastIndexOf(".") + 1).ToLower();
                ViewWindow view = new ViewWindow();
                view.Width = 1024.0;
                view.Height = 600;
                view.IsFile = true;
                view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                List<YwQuestionAttachment> attachments = new List<YwQuestionAttachment>();
                YwQuestionAttachment attachment = new YwQuestionAttachment();
                if (type == "jpg" || type == "jpeg" || type == "png" || type == "ico")
                {
                    attachment.type = "image";
                    attachment.value = filePath;
                    attachments.Add(attachment);
                    view.Init(1, attachments);
                    view.ShowDialog();
                }
                else if (type == "caf" || type == "wav")
                {
                    attachment.type = "voice";
                    attachment.value = filePath;
                    // Only voice attachments are marked as local files.
                    attachment.IsLocalFile = true;
                    attachments.Add(attachment);
                    view.Init(1, attachments);
                    view.ShowDialog();
                }
                else if (type == "mp4")
                {
                    attachment.type = "video";
                    attachment.value = filePath;
                    attachments.Add(attachment);
                    view.Init(1, attachments);
                    view.ShowDialog();
                }
                else
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("打开文件异常:" + ex.Message);
            }
        }

        /// <summary>
        /// Divides the byte length by 1024 at most twice, so Unit is 0, 1 or 2. Example: 5,242,880
        /// bytes gives 5120 then 5, Unit 2. A 3-gigabyte file stays at Unit 2 with Size 3072. A
        /// missing file throws when Length is read.
        /// </summary>
        public static FileSize GetFileSize(string sFileFullName)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(sFileFullName);
            double Size = fileInfo.Length;
            FileSize fileSize = new FileSize();
            int Unit = 0;
            while (Size >= 1024 && Unit + 1 < 3)
            {
                Unit++;
                Size /= 1024;
            }
            fileSize.Size = Size;
            fileSize.Unit = Unit;
            return fileSize;
        }

        /// <summary>
        /// Returns the length in bytes; throws if the file does not exist.
        /// </summary>
        public static long FileSize(string filename)
        {
            FileInfo info = new FileInfo(filename);
            return info.Length;
        }

        public static String GetFileType(string path)
        {
            // Gives "image" for the four image extensions; anything else returns the upper-cased
            // extension.
            string type = path.Substring(path.LastIndexOf(".") + 1).ToUpper();
            if (type.Equals("JPG") || type.Equals("JPEG") || type.Equals("PNG") || type.Equals("BMP"))
            {
                return "image";
            }

            return type;
        }

        /// <summary>
        /// Cleans the resource logs folder plus two VirtualStore copies under local application
        /// data. Windows redirects writes by non-elevated programs under Program Files to those
        /// copies.
        /// </summary>
        public static void CleanExpiredLog()
        {
            string path = Global.ResourceDir + "logs";
            DeleteExpiredLog(path);

            string appPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\VirtualStore";
            path = appPath + "\\Program Files (x86)\\易问\\yiwen\\logs";
            DeleteExpiredLog(path);

            path = appPath + "\\Program Files\\易问\\yiwen\\logs";
            DeleteExpiredLog(path);
        }

        /// <summary>
        /// Deletes files whose full path contains "Logs_" and ".txt" and whose eight characters
        /// after "Logs_" parse as yyyyMMdd, once that date plus seven days is before now. A file
        /// dated eight days ago goes; one dated six days ago stays. A parse failure jumps to the
        /// catch, which ends the scan of that folder.
        /// </summary>
        public static void DeleteExpiredLog(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    string[] files = Directory.GetFiles(path);
                    foreach (string file in files)
                    {
                        int index = file.IndexOf("Logs_");
                        if (index >= 0 && file.IndexOf(".txt") >= 0)
                        {
                            string pa = file.Substring(index + 5, 8);
                            DateTime dt = DateTime.ParseExact(pa, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                            if (DateTime.Compare(dt.AddDays(7), DateTime.Now) < 0)
                            {
                                File.Delete(file);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("清理过期日志文件异常" + ex.Message);
            }
        }

        // 产生文件类型 1.txt 2.jpg
        public static string GetFileTypeByFileName(String name)
        {
            // Returns "1" for TXT, "2" for the four image extensions, and otherwise the
            // upper-cased extension.
            string type = name.Substring(name.LastIndexOf(".") + 1).ToUpper();
            if (type.Equals("TXT"))
            {
                return "1";
            }
            if (type.Equals("JPG") || type.Equals("JPEG") || type.Equals("PNG") || type.Equals("BMP"))
            {
                return "2";
            }
            return type;
        }
    }
}

/*
 * Lets the current user pick a new avatar picture, shrink it, upload it and show it in the img
 * element. When the control loads it queues LoadPhoto, which fetches the stored head image for
 * ConfigManager.CurrentUserName. A mouse press opens a file dialog and passes the chosen path to
 * UpdatePhoto. UpdatePhoto builds a time-stamped target path in the avatar folder and calls
 * BeginToUpLoad, which scales the picture to at most 100 pixels wide through CompressImage, writes
 * it to the target, reads it back and sends it as Base64. Only when that upload succeeds does
 * UpdatePhoto record the path in SQLite and display the new image.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using DaldaNex.Helper;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;

namespace DaldaNex.ConfigControl
{
    /// <summary>
    /// AvaterImageButton.xaml 的交互逻辑
    /// </summary>
    public partial class AvaterImageButton : System.Windows.Controls.UserControl
    {
        public AvaterImageButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 按下鼠标时，执行操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Exceptions from the dialog or the update are caught and not reported, so a failure
            // leaves the displayed picture unchanged.
            try
            {
                OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);//避免程序上次打开的位置
                dialog.RestoreDirectory = false;//避免出现使用过程中工作目录变化                    
                dialog.Title = "选择文件";//对话框标题
                dialog.Filter = "image files|*.jpg;*.png;*.bmp";//设置文件类型
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)//显示窗口，允许用户选择文件
                {
                    string fileName = dialog.FileName;
                    // Guard for an OK result that carries no file name; the user is asked to pick
                    // a picture and nothing is uploaded.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        MyMessageBox.Show("请选择头像图片。");
                        return;
                    }

                    UpdatePhoto(fileName);
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btn_MouseUp_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void btn_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Queues the load on the dispatcher rather than running it inside the Loaded handler;
            // the returned task is not awaited, so the picture appears whenever the fetch
            // completes.
            Dispatcher.BeginInvoke(new ThreadDelegate(
               () =>
               {
                   LoadPhoto();
               }
               ));
        }

        /// <summary>
        /// 加载头像
        /// </summary>
        private async System.Threading.Tasks.Task LoadPhoto()
        {
            // Replaces whatever the XAML set as the source with the user's stored head image.
            img.Source = await UserPhotoHelper.GetHeadImage(ConfigManager.CurrentUserName);
            return;
        }

        private void UpdatePhoto(string sourceFile)
        {
            try
            {
                string filename = string.Empty;
                // Keeps only the part after the last backslash as the bare file name; a path with
                // no backslash leaves it empty, so the stored name is just the timestamp and "_".
                if (sourceFile.LastIndexOf("\\") >= 0)
                {
                    filename = sourceFile.Substring(sourceFile.LastIndexOf("\\") + 1);
                }
                // The stored copy's name starts with the time it was picked, so a new picture
                // never meets an older one of the same name (which may still be shown and locked).
                string fileName = FolderHelper.GetAvaterImageFolder + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + filename;
                // The database and the displayed image are changed only when compression and
                // upload both report success.
                bool flag = BeginToUpLoad((sourceFile), (fileName));
                if (flag)
                {
                    Global.SQLiteClient.InsertAvater(ConfigManager.CurrentUserName, fileName);
                    // The copy only runs when the target does not already exist, which happens
                    // when BeginToUpLoad skipped compression and never wrote it.
                    if (!File.Exists(fileName))
                    {
                        File.Copy(sourceFile, fileName);
                    }
                    img.Source = UtilityHelper.GetImageSource(fileName);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// 上传头像到服务器
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="targetFile"></param>
        private bool BeginToUpLoad(string sourceFile, string targetFile)
        {
            try
            {
                //打开上传文件   
                using (FileStream fs = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The extension is the text after the last dot, lower-cased, e.g.
                    // "C:\pics\Me.PNG" gives "png"; it is sent to the server and used to choose an
                    // encoder.
                    string exeName = sourceFile.Substring(sourceFile.LastIndexOf(".") + 1);
                    exeName = exeName.ToLower();

                    //压缩图片
                    if (!string.Equals(Path.GetFullPath(sourceFile), Path.GetFullPath(targetFile), StringComparison.OrdinalIgnoreCase))
                    {
                        double height = 0;
                        double width = 0;
                        double scale = 1;
                        BitmapImage img = UtilityHelper.GetImageSource(sourceFile);
                        // Pictures wider than 100 pixels are scaled down to 100; narrower ones
                        // keep scale 1 and their own size.
                        if (img.PixelWidth > 100)//如果原图宽度大于100像素
                        {
                            scale = img.PixelWidth / 100d;//计算缩放比
                        }
                        // Both sides are divided by the same scale to keep the aspect ratio, e.g.
                        // 400x300 gives scale 4 and a 100x75 box.
                        width = img.PixelWidth / scale;//创建图形区域宽度
                        height = img.PixelHeight;//高度等比变化
                        height = height / scale;//创建图形区域高度

                        // File size in kilobytes, used to choose the encoder quality.
                        double imgsize = fs.Length / 1024d;

                        //压缩图片

                        double flag = 100;
                        // Quality stays 100 unless the file exceeds 10 KB per unit of scale. For
                        // an 80 KB file at scale 4, the limit is 40, so flag becomes 80/40 = 2 and
                        // then 50.
                        if (imgsize > 10 * scale)
                        {
                            flag = imgsize / (10 * scale);//计算比例
                            flag = (1 / flag) * 100;
                        }
                        // The quality is truncated to an int before it is passed as the encoder's
                        // 1-100 value.
                        bool slt = CompressImage(sourceFile, targetFile, height, width, exeName, (int)flag);

                        if (!slt)
                        {
                            fs.Close();
                            return false;
                        }

                    }

                    using (FileStream temp = new FileStream(targetFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {

                        int morebytes;
                        int offset;
                        int number;
                        byte[] bFile;
                        number = 0;
                        offset = 0;
                        morebytes = 0;

                        // The buffer is sized to the whole target file and filled in chunks of at
                        // most 2048 bytes. For a 5000-byte file the reads are 2048, 2048 and 904
                        // bytes, then a zero-byte read ends the loop.
                        bFile = new byte[temp.Length];

                        temp.Seek(0, SeekOrigin.Begin);
                        morebytes = (int)temp.Length - offset;
                        //判断文件大小
                        if (morebytes > 1024 * 2)
                        {
                            morebytes = 1024 * 2;
                        }

                        number = temp.Read(bFile, offset, morebytes);
                        while (number > 0)
                        {

                            offset = offset + number;
                            //重新判断文件剩余大小
                            morebytes = (int)temp.Length - offset;
                            if (morebytes > 1024 * 2)
                            {
                                morebytes = 1024 * 2;
                            }

                            number = temp.Read(bFile, offset, morebytes);
                        }
                        temp.Close();
                        // The whole scaled file is sent as one Base64 string along with the user
                        // name and the lower-cased extension.
                        string filedata = Convert.ToBase64String(bFile);

                        bool slt;
                        slt = Global.HttpClient.RequestUploadAvater(ConfigManager.CurrentUserName, exeName, filedata);
                        if (!slt)
                        {
                            MyMessageBox.Show("头像更新失败，请联系系统管理员。");
                            return false;
                        }
                    }
                    fs.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        
        /// <summary>  
        /// 图片压缩方法  
        /// </summary>  
        /// <param name="sFile">原始图片</param>  
        /// <param name="dFile">保存路径</param>  
        /// <param name="dheight">高度</param>  
        /// <param name="dwidth">宽度</param>  
        /// <param name="flag">压缩率</param>  
        /// <returns></returns>  
        public static bool CompressImage(string sFile, string dFile, double dHeight, double dWidth, string type, int flag)
        {
            //从文件取得图片对象，并使用流中嵌入的颜色管理信息  
            System.Drawing.Image iSource = System.Drawing.Image.FromFile(sFile);
            // The source's own format is kept as the fallback for saving when no encoder matches
            // the type string.
            ImageFormat tFormat = iSource.RawFormat;

            double t_width;
            double t_height;

            //按比例缩放  
            System.Drawing.Size tem_size = new System.Drawing.Size(iSource.Width, iSource.Height);
            // When the source exceeds the box, it is fitted by comparing cross-multiplied aspect
            // ratios. With the 400x300 example and a 100x75 box, 30000 is not greater than 30000,
            // so the height is fixed at 75 and the width is computed as 100.
            if (tem_size.Width > dHeight || tem_size.Width > dWidth)
            {
                if ((tem_size.Width * dHeight) > (tem_size.Height * dWidth))
                {
                    t_width = dWidth;
                    t_height = (dWidth * tem_size.Height) / tem_size.Width;
                }
                else
                {
                    t_height = dHeight;
                    t_width = (tem_size.Width * dHeight) / tem_size.Height;
                }
            }
            else
            {
                t_width = tem_size.Width;
                t_height = tem_size.Height;
            }
            //新建一个bmp图片  
            System.Drawing.Image oBitmap = new System.Drawing.Bitmap((int)dWidth, (int)dHeight);
            //新建一个画板  
            System.Drawing.Graphics oGraphic = System.Drawing.Graphics.FromImage(oBitmap);
            //清空画布并以WhiteSmoke背景色填充  
            oGraphic.Clear(System.Drawing.Color.WhiteSmoke);
            oGraphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            //设置高质量,低速度呈现平滑程度  
            oGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //设置高质量插值法  
            oGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            oGraphic.DrawImage(iSource, new System.Drawing.Rectangle((int)((dWidth - t_width) / 2), (int)((dHeight - t_height) / 2), (int)t_width, (int)t_height), 0, 0, iSource.Width, iSource.Height, System.Drawing.GraphicsUnit.Pixel);
            oGraphic.Dispose();

            //设置压缩质量  
            EncoderParameters ep = new EncoderParameters();
            // A single Quality parameter carries the 1-100 value computed by the caller.
            long[] qy = new long[1];
            qy[0] = flag;//设置压缩的比例1-100  
            EncoderParameter eParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qy);
            ep.Param[0] = eParam;

            try
            {
                ImageCodecInfo[] arrayIci = ImageCodecInfo.GetImageEncoders();
                ImageCodecInfo jpegIcIinfo = null;
                for (int x = 0; x < arrayIci.Length; x++)
                {
                    // Picks the first encoder whose FormatDescription equals the given type
                    // exactly, with case-sensitive Equals.
                    if (arrayIci[x].FormatDescription.Equals(type))
                    {
                        jpegIcIinfo = arrayIci[x];
                        break;
                    }
                }
                if (jpegIcIinfo != null)
                {
                    //以指定编码器保存缩略图  
                    oBitmap.Save(dFile, jpegIcIinfo, ep);
                }
                else
                {
                    oBitmap.Save(dFile, tFormat);
                }
                // Returns true for either save path; any exception while choosing an encoder or
                // saving makes the method return false.
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // Disposing both images here also releases the hold that Image.FromFile keeps on
                // sFile.
                iSource.Dispose();
                oBitmap.Dispose();
            }
        }
    }
}

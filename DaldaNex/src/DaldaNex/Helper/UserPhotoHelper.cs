/*
 * Resolves a user's avatar by mobile number, preferring a cached local file and falling back to a
 * bundled default picture. GetHeadImage reads the stored update time from the local SQLite store
 * and asks the server whether a newer photo exists. When one is needed it calls DownloadAvater,
 * which saves the Base64 photo to disk and records its path and timestamp so later calls can reuse
 * the file. Errors end in the default image rather than an exception.
 */
using DaldaNex.BaseClass;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace DaldaNex.Helper
{
    public class UserPhotoHelper
    {
        /// <summary>
        /// Fetches the photo over HTTP, writes it to the avatar folder and loads it; a missing
        /// response, a nonzero Status or absent content yields the default image.
        /// </summary>
        private async static Task<BitmapImage> DownloadAvater(string mobile)
        {
            BitmapImage _image = null;
            try
            {
                MyHttpClient.DownloadPhotoEventArgs _avaterEntity = await Global.HttpClient.RequestPhoto(mobile, 1);
                if (_avaterEntity == null || _avaterEntity.Status != 0 || _avaterEntity.PhotoContent == null)
                {
                    //使用默认图片
                    _image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg")); 
                    return _image;
                }
                // For mobile "123" and PhotoType "jpg", the file path becomes the avatar folder
                // followed by "123.jpg".
                string _imageFileName = FolderHelper.GetAvaterImageFolder + mobile + "." + _avaterEntity.PhotoType;
                int _tryCount = 0;
                int _maxTry = 6; //最多下载6次,6次后显示默认图片
                // Loops until an image is loaded: the first pass writes the file, and later passes
                // only re-read it.
                while (_image == null)
                {
                    try
                    {
                        // The post-increment sends the first pass to the write branch; later
                        // passes raise the count to 2 through 7, so up to five re-reads happen
                        // before the seventh pass switches to the default image.
                        if (_tryCount++ > 0)
                        {
                            //防止无限下载
                            if (_tryCount > _maxTry)
                            {
                                // 显示默认图片
                                _image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
                                break;
                            }

                            // Pauses before each re-read so a file that is not yet readable gets
                            // time before the next attempt.
                            MyDelay.Waiting(1000);
                            _image = UtilityHelper.GetImageSource(_imageFileName);
                        }
                        else
                        {
                            FileStream _fileStream = new FileStream(_imageFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                            if (_fileStream != null)
                            {
                                byte[] _photoBytes = Convert.FromBase64String(_avaterEntity.PhotoContent);
                                await _fileStream.WriteAsync(_photoBytes, 0, _photoBytes.Count());
                                await _fileStream.FlushAsync();
                                _fileStream.Close();
                                _fileStream.Dispose();
                                // Storing the path and server timestamp lets GetHeadImage skip the
                                // download later when the server reports no newer photo.
                                Global.SQLiteClient.InsertAvater(mobile, _imageFileName);
                                Global.SQLiteClient.AvaterSetUpdateTime(mobile, _avaterEntity.TimeStamp);
                                _image = UtilityHelper.GetImageSource(_imageFileName);
                            }
                            else
                            {
                                _image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is only logged and the loop continues; because the count was
                        // already incremented, the next pass re-reads the file instead of writing
                        // it again.
                        Global.Log.Error("download the image failed,the reason is:" + ex.Message.ToString());
                    }
                }
            }
            catch (Exception es)
            {
                // Any failure outside the loop, such as the photo request throwing, also ends in
                // the default image.
                _image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
                Global.Log.Error("download the image failed,the reason is:" + es.Message.ToString());
            }
            return _image;
        }

        /// <summary>
        /// 异步拉取登录者头像
        /// </summary>
        /// <param name="mobile"></param>
        /// <returns></returns>
        public async static Task<BitmapImage> GetHeadImage(string mobile)
        {
            BitmapImage _image = null;
            try
            {
                bool _needDown = false;
                // An empty stored time means no photo was ever saved for this number, so a
                // download is forced.
                string _lastUpdateTime = Global.SQLiteClient.AvaterGetUpdateTime(mobile);
                if (string.IsNullOrEmpty(_lastUpdateTime))
                {
                    _needDown = true;
                }
                else
                {
                    // Otherwise the server is asked, with the stored time, whether the photo must
                    // be fetched again.
                    _needDown = await Global.HttpClient.IsUpLoadMyPhoto(mobile, 1, _lastUpdateTime);
                }

                if (_needDown)
                {
                    _image = await UserPhotoHelper.DownloadAvater(mobile);
                }
                else
                {
                    //查找是否有数据库是否存在地址，如果存在判断是否文件存在
                    string _imageFileName = await Global.SQLiteClient.GetAvaterAsync(mobile);
                    // A cached path whose file no longer exists also triggers a fresh download.
                    if (!string.IsNullOrEmpty(_imageFileName) && File.Exists(_imageFileName))
                    {
                        _image = UtilityHelper.GetImageSource(_imageFileName);
                    }
                    else
                    {
                        _image = await UserPhotoHelper.DownloadAvater(mobile);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the SQLite lookups or the server check, gives
                // the default image.
                _image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
            }
            return _image;
        }
        
    }
}

/*
 * Two helpers that turn a URI or path string into a WPF BitmapImage, logging and returning null
 * when loading fails. The first fully loads and freezes the image, and the second leaves it with
 * default caching and unfrozen.
 */
using System;
using System.Windows.Media.Imaging;

namespace DaldaNex.BaseClass
{
    public class ImageProcess
    {
        public static BitmapImage CreateBitmapImage(Uri uri)
        {
            try
            {
                BitmapImage bmi = new BitmapImage();
                //得到图片的location
                bmi.BeginInit();
                // OnLoad decodes the whole image during EndInit, so no file or stream stays open
                // afterwards.
                bmi.CacheOption = BitmapCacheOption.OnLoad;
                bmi.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                bmi.UriSource = uri;
                bmi.EndInit();
                // A frozen image is read-only and can be used from threads other than the one that
                // created it.
                bmi.Freeze();
                return bmi;
            }
            catch (Exception ex)
            {
                Global.Log.Error("CreateBitmapImage error:" + ex.Message.ToString());
                // Callers must handle a null result on any failure.
                return null;

            }
        }

        public static System.Windows.Media.Imaging.BitmapImage GetImageSource(string path, int width = -1, int height = -1)
        {
            System.Windows.Media.Imaging.BitmapImage imageBig = null;
            try
            {
                imageBig = new System.Windows.Media.Imaging.BitmapImage();
                imageBig.BeginInit();
                // This image is not frozen, so it stays bound to the thread that created it.
                imageBig.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.Default;
                // Uri(string) throws for a relative path, so path must be absolute; the exception
                // is caught and null is returned.
                imageBig.UriSource = new Uri(path);
                imageBig.EndInit();
                return imageBig;            
            }
            catch (Exception ex)
            {
                Global.Log.Error("GetImageSource error:" + ex.Message.ToString());
                imageBig = null;
            }
            return imageBig;
        }
    }
}

/*
 * A one-way WPF value converter that maps an integer status to a MainMenu icon: 0 and 1 each have
 * their own image. Any other integer returns null. A non-integer value throws on the cast, is
 * logged through Global.Log.Error, and also returns null.
 */
namespace DaldaNex
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public class YWSTATUSImageConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            BitmapImage image = null;
            try
            {
                // The unboxing cast requires a boxed int; a null value or another numeric type
                // such as long throws here.
                int type = (int)value;
                switch (type)
                {
                    case 0:
                        image = new BitmapImage(new Uri(@"pack://siteoforigin:,,,../Photo/MainMenu/wei.png"));
                        break;
                    case 1:
                        image = new BitmapImage(new Uri(@"pack://siteoforigin:,,,../Photo/MainMenu/banjie.png"));
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("历史列表数据状态错误:" + ex.Message.ToString());
            }
            return image;
        }

        /// <summary>
        /// Conversion from image back to status is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

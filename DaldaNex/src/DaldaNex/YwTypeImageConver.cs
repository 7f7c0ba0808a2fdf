/*
 * A one-way WPF value converter that maps an integer type code to a MainMenu icon, with separate
 * images for 0, 1 and 2. Any other integer returns null and no image is shown. A value that is not
 * a boxed int throws on the cast, is logged through Global.Log.Error, and null is returned.
 */
namespace DaldaNex
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public class YwTypeImageConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            BitmapImage image = null;
            try
            {
                // Unboxing only accepts an int, so null or other numeric types throw and take the
                // logging path.
                int type = (int)value;
                switch (type)
                {
                    case 0:
                        image = new BitmapImage(new Uri(@"pack://siteoforigin:,,,../Photo/MainMenu/h_c_1.png"));
                        break;
                    case 1:
                        image = new BitmapImage(new Uri(@"pack://siteoforigin:,,,../Photo/MainMenu/h_w_1.png"));
                        break;
                    case 2:
                        image = new BitmapImage(new Uri(@"pack://siteoforigin:,,,../Photo/MainMenu/h_d_4.png"));
                        break;
                }
            }
            catch (Exception ex)
            {
                Global.Log.Error("历史列表数据类别错误:" + ex.Message.ToString());
            }
            return image;
        }

        /// <summary>
        /// Conversion from image back to type code is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

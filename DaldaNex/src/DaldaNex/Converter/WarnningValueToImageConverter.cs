/*
 * Picks a warning icon for an integer warning level. Levels 1 and 2 share one icon and level 3
 * gets another. Any other level, or a value that is not a boxed int, gives null, so no image is
 * shown.
 */
using System;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    /// <summary>
    /// 预警等级到预警图标的转换器
    /// </summary>
    public class WarnningValueToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            try
            {
                // Unboxing needs exactly a boxed int. A long, a string "2" or null throws here,
                // and the catch falls through to return null.
                var level = (int)value;
                return SetItemWarnningStatus(level);
            }
            catch (Exception)
            {
                
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
        private System.Windows.Media.Imaging.BitmapImage SetItemWarnningStatus(int level)
        {
            // Levels 1 and 2 share the first icon. Level 3 alone uses the second. Zero, negative
            // and larger levels return null.
            if(level == 1 ||level==2)
            {
                // The pack URI loads the image from resources compiled into the DaldaNex assembly.
                // A new BitmapImage is built on every call.
                return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/icon/warnning_1.png"));
            }
            else if(level ==3)
            {
                return new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DaldaNex;Component/Photo/icon/warnning_2.png"));
            }
            return null;
        }
    }
}

/*
 * Turns an integer warning level into a short duration label. Levels 1, 2 and 3 each have a fixed
 * text. Any other level, or a value that is not a boxed int, gives an empty string.
 */
using System;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    /// <summary>
    /// 预警等级到预警时长文字的转换器
    /// </summary>
    public class WarnningValueToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            try
            {
                // The unboxing cast accepts only a boxed int. Any other type, or null, throws and
                // ends with the "" return below.
                var level = (int)value;
                return SetItemWarnningStatus(level);
            }
            catch (Exception)
            {

            }
            return "";
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
        private string SetItemWarnningStatus(int level)
        {
            // Higher levels map to shorter durations: 1 gives ">2h", 2 gives "1.5h" and 3 gives "
            // 1h".
            if (level == 1)
            {
                return ">2h";
            }
            else if (level == 2)
            {
                return "1.5h";
            }
            else if (level == 3)
            {
                // The text for level 3 begins with a space, and that space is shown with it.
                return " 1h";
            }
            return "";
        }
    }
}

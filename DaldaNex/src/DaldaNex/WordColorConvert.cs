/*
 * Picks a text brush from a state value by exact string comparison: "0" gets the #ee524d brush,
 * "1" gets the #00d389 brush, and anything else gets #000000.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 字体颜色转换
    /// </summary>
    public class WordColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            SolidColorBrush brush=null;
            if (value==null)
            {
                // Null yields no brush at all, unlike unmatched values, which get #000000.
                return null;
            }
           
            try
            {
                // The value is compared as text, not parsed, so the int 1 matches "1", while "01"
                // or " 1" fall through to the #000000 branch.
                string state = value.ToString();
                if (state.Equals("0"))
                {
                    brush = UtilityHelper.GetSolidColorBrush("#ee524d");                    
                    
                }
                else if (state.Equals("1"))
                {
                    brush = UtilityHelper.GetSolidColorBrush("#00d389");
                }
                else
                {
                    brush = UtilityHelper.GetSolidColorBrush("#000000");
                }
                return brush;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Reached only if ToString or the helper throws. It returns the same brush as the
                // default branch.
                return UtilityHelper.GetSolidColorBrush("#000000");
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Turns a review status string into its label. "0" and "1" each have one, and any other string
 * gives an empty string. A null value returns null. A non-string value fails the cast and is
 * caught, which also yields an empty string.
 */
using System;
using System.Windows.Data;
using System.Windows;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 审核状态转换
    /// </summary>
    public class CheckedStatusToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                // This is a direct cast, not ToString, so a boxed int 0 throws here instead of
                // matching "0".
                string statusValue = (string)value;
                switch (statusValue)
                {
                    case "0":
                        return "待审核";
                    case "1":
                        return "已审核";
                    default:
                        break;
                }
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
    }
}

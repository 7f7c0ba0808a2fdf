/*
 * Shortens bound text for display, taking the maximum length from the converter parameter and
 * appending "..." when the text is longer.
 */
using System;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    public class StringLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = value as string;
            int length;
            // A non-string value or a missing parameter gives an empty string rather than the
            // original value.
            if (result == null || parameter == null) return string.Empty;
            if (Int32.TryParse(parameter.ToString(), out length))
            {
                // For example, "abcdefgh" with parameter 5 becomes "abcde...", and with parameter
                // 8 or more it is returned unchanged. A parameter that does not parse, such as
                // "five", yields an empty string.
                if (result.Length <= length) return result;
                else return result.Substring(0, length) + "...";
            }
            else return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

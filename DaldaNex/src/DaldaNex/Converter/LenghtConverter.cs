/*
 * Adds an offset, given as the converter parameter, to a bound double. For example, a width of 200
 * with parameter "-20" gives 180.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    class LenghtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // The value must be a boxed double. Null, or another type such as a boxed int, throws
            // InvalidCastException.
            double source = (double)value;
            string parameterStr = parameter as string;
            double adder;
            // A missing or non-numeric parameter returns the value unchanged.
            if (!string.IsNullOrEmpty(parameterStr) && double.TryParse(parameterStr, out adder))
            {
                return source + adder;
            }
            return source;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Turns a bound list into Visible when it holds at least one item and Collapsed otherwise. Null or
 * any value that is not an IList counts as empty, so the element stays hidden.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    public class CollectionNotEmptyToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            IList list = value as IList;
            if (list == null)
            {
                return Visibility.Collapsed;
            }

            // The count is read once per conversion, so adding items only updates the result if
            // the binding is re-evaluated.
            return list.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

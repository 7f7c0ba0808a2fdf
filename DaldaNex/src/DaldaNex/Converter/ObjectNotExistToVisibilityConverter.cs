/*
 * Shows an element when a bound ICollectionView yields no items and hides it once the view yields
 * any. Null or a value that is not a view counts as empty, so the element stays visible.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    public class ObjectNotExistToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            ICollectionView list = value as ICollectionView;
            if (list == null)
            {
                return Visibility.Visible;
            }

            // Only the first item is checked: MoveNext returns true as soon as the view's
            // enumerator produces one item, so the whole view is never walked.
            bool flag = list.GetEnumerator().MoveNext();
            return flag ? Visibility.Collapsed : Visibility.Visible;
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

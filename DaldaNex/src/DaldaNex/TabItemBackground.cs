/*
 * Ignores the bound value and always returns a new BitmapImage of the tab background image.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 标签背景转换
    /// </summary>
    public class TabItemBackground : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            // A siteoforigin pack URI resolves against the application's site of origin rather
            // than its embedded resources, so Photo/RedBag/Tab_bg.png must sit as a loose file
            // under that folder.
            return new BitmapImage(new Uri(@"pack://siteoforigin:,,,./Photo/RedBag/Tab_bg.png"));
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

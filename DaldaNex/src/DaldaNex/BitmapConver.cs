/*
 * A one-way WPF value converter that loads a BitmapImage from a path string. It uses the
 * site-of-origin default avatar image when the path is null or empty, or when loading throws.
 */
namespace DaldaNex
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public class BitmapConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            BitmapImage image = null;
            try
            {
                // A null value casts to a null string and takes the empty branch; a non-string
                // value throws here and yields the default image.
                string imagePath = (string)value;
                if (!string.IsNullOrEmpty(imagePath))
                {
                    image = new BitmapImage(new Uri(imagePath));
                }
                else
                {
                    image = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

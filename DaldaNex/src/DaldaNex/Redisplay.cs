/*
 * Converters for WPF bindings: four turn a string status code into a Visibility, and one turns an
 * image address into a BitmapImage with a local fallback picture. Each Visibility converter
 * follows the same pattern: null, empty, unmatched or non-string input gives Collapsed, and only
 * its own code values give Visible. Because every ConvertBack throws NotSupportedException, these
 * converters work only in one-way bindings.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;
using DaldaNex.Pages;
using System.Windows.Controls;

namespace DaldaNex
{
    /// <summary>
    /// Shows the target only when the bound value is exactly the string "6". The comparison is
    /// ordinal, so " 6" or "06" stays Collapsed. A non-string value such as the int 6 fails the
    /// cast, and the catch turns that into Collapsed.
    /// </summary>
    class ReturnConvertVisibilty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {

            try
            {
                string IsBoosts = (string)value;
                if (string.IsNullOrEmpty(IsBoosts))
                {
                    return Visibility.Collapsed;
                }
                if (IsBoosts == "6")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return Visibility.Collapsed;
            }

        }
        /// <summary>
        /// Throws if a binding tries to write back, so the binding must be OneWay or OneTime.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotSupportedException();
        }

    }


    /// <summary>
    /// Same pattern as ReturnConvertVisibilty, but the code that shows the target is "2".
    /// </summary>
    class BanjieConvertVisibilty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {

            try
            {
                string IsBoosts = (string)value;
                if (string.IsNullOrEmpty(IsBoosts))
                {
                    return Visibility.Collapsed;
                }
                if (IsBoosts == "2")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return Visibility.Collapsed;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// Same pattern, but the code that shows the target is "9".
    /// </summary>
    class GetBackConvertVisibilty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {

            try
            {
                string Back = (string)value;
                if (string.IsNullOrEmpty(Back))
                {
                    return Visibility.Collapsed;
                }
                if (Back == "9")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return Visibility.Collapsed;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotSupportedException();
        }

    }
    /// <summary>
    /// Shows the target for "2" or "3". A value of "2" therefore makes both this converter and
    /// BanjieConvertVisibilty return Visible.
    /// </summary>
    class TaskBanjieReasonConvertVisibilty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {

            try
            {
                string IsBoosts = (string)value;
                if (string.IsNullOrEmpty(IsBoosts))
                {
                    return Visibility.Collapsed;
                }
                if (IsBoosts.Equals("2") || IsBoosts.Equals("3"))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }


            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return Visibility.Collapsed;
            }

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotSupportedException();
        }

    }


    #region WebImageConvert
    /// <summary>
    /// Turns a bound image address string into a BitmapImage. It falls back to images loaded from
    /// the application's site of origin whenever no usable address is given.
    /// </summary>
    public class WebImageConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            BitmapImage bitmapi = null;
            // A null value is handled before the cast and uses the image in the Message folder. An
            // empty string goes further and uses the avater folder instead, so the two cases show
            // different default pictures.
            if (value == null)
            {
                return new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/Message/default.jpg"));
            }
            try
            {
                string ImgUrl = (string)value;
                if (!string.IsNullOrEmpty(ImgUrl))
                {
                    // Uri(string) accepts only absolute addresses. A relative string such as
                    // "img/a.jpg" throws UriFormatException and ends up in the catch.
                    bitmapi = new BitmapImage(new Uri(ImgUrl));
                }
                else
                {
                    bitmapi = new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Any failure here, whether a bad address or a non-string value failing the cast,
                // returns the avater default image.
                return new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
            }

            return bitmapi;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}

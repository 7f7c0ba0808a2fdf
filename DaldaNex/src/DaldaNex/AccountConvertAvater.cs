/*
 * A one-way WPF value converter that turns an account string into an avatar image. It strips any
 * "@" suffix from the account, looks up a stored avatar path through
 * Global.SQLiteClient.GetAvater, and loads that path. It falls back to the site-of-origin
 * Photo/avater/default.jpg image when the value is null, when the lookup returns nothing, or when
 * any step throws.
 */
namespace DaldaNex
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;

    public class AccountConvertAvater : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo language)
        {
            BitmapImage image = null;
            if (value == null)
            {
                return new BitmapImage(new Uri("pack://siteoforigin:,,,./Photo/avater/default.jpg"));
            }
            try
            {
                // A value that is not a string makes this cast throw, so the catch block returns
                // the default image.
                string account = (string)value;
                // Only the part before the first "@" is used as the lookup key; for example,
                // "abc@xyz" becomes "abc", and a string without "@" is passed through unchanged.
                if (account.IndexOf("@") >= 0)
                {
                    account = account.Substring(0, account.IndexOf("@"));
                }
                string avatar = Global.SQLiteClient.GetAvater(account);
                if (!string.IsNullOrEmpty(avatar))
                {
                    // The stored path must parse as an absolute URI; a relative path makes the Uri
                    // constructor throw, which falls through to the default image.
                    image = new BitmapImage(new Uri(avatar));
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

        /// <summary>
        /// Conversion from image back to account is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

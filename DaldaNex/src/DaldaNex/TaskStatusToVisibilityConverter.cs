/*
 * Shows an element for task statuses 1, 2, 3, 6, 7 and 8 and collapses it for null and every other
 * status, such as 0, 4 or 5. Status 5 has a label in the description converter but is collapsed
 * here.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DaldaNex
{
    public class TaskStatusToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            try
            {
                string status = value.ToString();
                return (status.Equals("1") || status.Equals("2") || status.Equals("3")
				                            || status.Equals("6") || status.Equals("8") || status.Equals("7"))
                                   ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception e)
            {
                e.Message.ToString();
                // An exception from ToString leads to Visible, the opposite of the null case.
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Turns a task status code into a status label. Codes 1, 2, 3, 5, 6, 7 and 8 have labels, while 0,
 * 4 and any other code give an empty string. An exception also gives an empty string, but a null
 * value returns Visibility.Collapsed rather than a string.
 */
using System;
using System.Windows.Data;
using System.Windows;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class TaskStatusToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            string status = string.Empty;
            try
            {
                status = value.ToString();
                // Codes are compared as strings after ToString, so a boxed int status matches too.
                // Codes 7 and 8 appear out of order, but each case maps on its own.
                switch (status)
			    {
				    case "0":
				        // Code 0 has its own case but gives the same empty text as the default.
				        return "";
				    case "1":
                        return "已接收";
                    case "2":
                        return "已完成";
                    case "3":
                        return "已验收";
                    case "5":
                        return "已驳回";
                    case "6":
                        return "审核中";
                    case "8":
                        return "审核被驳回";
                    case "7":
                        return "审核已通过";
                    default:
                        return "";
			    }
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

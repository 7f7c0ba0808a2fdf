/*
 * Shows an element only when the bound ProjectCircleRecord's CircleInfo.ProjectManager equals
 * ConfigManager.CurrentUserName and its TaskStatus is "2"; otherwise the element is collapsed. A
 * null value, a value of another type (the cast throws) or a null CircleInfo all end in Collapsed.
 */
using System;
using System.Windows.Data;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Windows;

namespace DaldaNex
{
    public class CheckVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            try
            {
                ProjectCircleRecord model = (ProjectCircleRecord)value;
                // TaskStatus must be exactly "2" as a string, so "02" or " 2" keeps the element
                // collapsed even for the project manager.
                if (model.CircleInfo.ProjectManager == ConfigManager.CurrentUserName && model.TaskStatus == "2")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

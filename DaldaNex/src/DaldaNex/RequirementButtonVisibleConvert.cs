/*
 * Decides whether a requirement action button is visible from three binding values: the action
 * name, the requirement status and the creator. Assign is shown for status "0", and Take and
 * Accept for status "1", each only when the creator equals ConfigManager.CurrentUserName. Reject
 * is never shown. Fewer than three values, any null, an unknown action or an exception all
 * collapse the button.
 */
using System;
using System.Windows.Data;
using DaldaNex.DataModel;
using System.Windows;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 根据requirement的requirementType和requirementStatus判断按钮状态
    /// </summary>
    public class RequirementButtonVisibleConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            string requirementType, requirementStatus, creator;
            try
            {
                requirementType = string.Empty;
                requirementStatus = string.Empty;
                creator = string.Empty;
                // The length check comes first, so a two-value binding collapses instead of
                // throwing on value[2].
                if (value.Length < 3)
                {
                    return Visibility.Collapsed;
                }
                else if (value[0] == null || value[1] == null || value[2] == null)
                {
                    return Visibility.Collapsed;
                }
                requirementType = value[0].ToString();
                requirementStatus = value[1].ToString();
                creator = value[2].ToString();
                // For example, action "Take" with status "1" and the current user as creator gives
                // Visible. The same action with status "0" or another creator gives Collapsed.
                switch (requirementType)
                {
                    case "Assign":
                        if (requirementStatus == "0" && creator == ConfigManager.CurrentUserName)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    // Take and Accept use identical conditions, so both buttons appear together
                    // for status "1".
                    case "Take":
                        if (requirementStatus == "1" && creator == ConfigManager.CurrentUserName)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    case "Accept":
                        if (requirementStatus == "1" && creator == ConfigManager.CurrentUserName)
                        {
                            return Visibility.Visible;
                        }
                        return Visibility.Collapsed;
                    // Reject returns Collapsed unconditionally, whatever the status or creator.
                    case "Reject":
                        return Visibility.Collapsed;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

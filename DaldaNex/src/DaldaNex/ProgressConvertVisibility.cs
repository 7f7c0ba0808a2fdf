/*
 * Shows the element for one progress stage only. The first binding value names the stage (Verify,
 * Set or Complete), the second is the current status, and the element is visible only when the
 * status equals that stage's code. Fewer than two values, null elements, unknown stage names and
 * exceptions all collapse it. Unlike the background converter, an earlier stage does not stay
 * visible once the status moves on.
 */
using System;
using System.Windows.Data;
using System.Windows;
using DaldaNex.DataModel;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class ProgressConvertVisibility : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            string progressId, progressStatus;
            try
            {
                progressId = string.Empty;
                progressStatus = string.Empty;
                // Same length and null guards as the background converter, but the fallback here
                // is Collapsed rather than a brush.
                if (value.Length < 2)
                {
                    return Visibility.Collapsed;
                }
                else if (value[0] == null || value[1] == null)
                {
                    return Visibility.Collapsed;
                }
                progressId = value[0].ToString();
                progressStatus = value[1].ToString();
                // Verify needs status "1", Set needs "2" and Complete needs "3". For example,
                // status "2" shows only the Set element, and status "4" shows none.
                switch (progressId)
                {
                    case "Verify":
                        if (progressStatus == "1")
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    // Each stage case returns from both branches, so no break is needed; only the
                    // default case reaches the final return.
                    case "Set":
                        if (progressStatus == "2")
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
                    case "Complete":
                        if (progressStatus == "3")
                        {
                            return Visibility.Visible;
                        }
                        else
                        {
                            return Visibility.Collapsed;
                        }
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

/*
 * Decides whether a small project life-cycle marker is shown. It needs value[0] to parse as a
 * boolean true and value[1] to be exactly the text "0"; every other input leaves it Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 项目设置小圈的可见性
    /// </summary>
    public class ProjectLifeCircleVisiableConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            Visibility v1 = Visibility.Collapsed;
            if (value == null)
            {
                return v1;
            }
            try
            {
                bool isState = false;
                string stateValue = string.Empty;
                // The array length is not checked, so fewer than two values throw and return
                // Collapsed from the catch.
                if (value[0] == null || value[1] == null)
                {
                    return v1;
                }
                // bool.Parse accepts only "True" or "False", in any letter case and with
                // surrounding spaces allowed. Any other text, such as "1", throws and the result
                // is Collapsed.
                isState = bool.Parse(value[0].ToString());
                if (string.IsNullOrEmpty(value[1].ToString()))
                {
                    return v1;
                }
                stateValue = value[1].ToString();
                // Both conditions must hold. For example, true with "0" is Visible, while true
                // with "1" or false with "0" stays Collapsed.
                if (isState && stateValue.Equals("0"))
                {
                    v1 = Visibility.Visible;
                }
                return v1;
            }
            catch (Exception ex)
            {
                return v1;
            }
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

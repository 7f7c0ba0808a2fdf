/*
 * Decides whether one of two user-count fields is shown, based on a field key in value[0] and a
 * flag value in value[1]. "tbHKNo" is shown when the flag text is "1", "tbICTNo" is shown when it
 * is "0", and every other combination, including bad input, stays Collapsed. The two keys use
 * opposite flag values, so a single flag shows one field and hides the other.
 */
using DaldaNex.DataModel;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace DaldaNex
{
    /// <summary>
    /// 融合项目 与 ICT项目 用户规模显示
    /// </summary>
    public class BusinessNoICTNoShow : IMultiValueConverter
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
                // Needs both the key and the flag; a shorter array returns Collapsed instead of
                // throwing.
                if (value.Length < 2)
                {
                    return v1;
                }
                string showPath = string.Empty;
                string valuePath = string.Empty;
                if (value[0] == null || value[1] == null)
                {
                    return v1;
                }
                showPath = value[0].ToString();
                if (string.IsNullOrEmpty(showPath))
                {
                    return v1;
                }
                valuePath = value[1].ToString();
                // Equals is an exact ordinal match, so a flag like " 1" or "1.0" leaves the field
                // collapsed. Any key other than the two listed also stays collapsed.
                switch (showPath)
                {
                    case "tbHKNo":
                        if (valuePath.Equals("1"))
                        {
                            v1 = Visibility.Visible;
                        }
                        break;
                    case "tbICTNo":
                        if (valuePath.Equals("0"))
                        {
                            v1 = Visibility.Visible;
                        }
                        break;
                }
                return v1;
            }
            catch (Exception ex)
            {
                return v1;
            }
        }

        /// <summary>
        /// Returns the empty string for any arguments.
        /// </summary>
        private string GetDisplayTextyByType(string type, string typeValue)
        {
            return "";
        }

        /// <summary>
        /// One-way only; visibility is never converted back into the bound values.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

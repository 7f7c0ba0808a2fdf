/*
 * Gives the label for a write-off status, "0" or "1", using the same codes as the status colour
 * converter. A null value, any other status or an exception gives an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DaldaNex.DataModel;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class WaterStatusConvertToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            string strStatus = string.Empty;
            if (value == null)
            {
                return strStatus;
            }
            try
            {
                // For example, status 1 becomes "已核销", while status 2 skips both branches and
                // leaves strStatus as its initial empty string.
                string status = value.ToString();
                if (status.Equals("0"))
                {
                    strStatus = "未核销";
                }
                else if (status.Equals("1"))
                {
                    strStatus = "已核销";
                }
            }
            catch (Exception e)
            {
                strStatus = string.Empty;
                e.Message.ToString();
                return strStatus;
            }
            return strStatus;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

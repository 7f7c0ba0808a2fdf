/*
 * Picks a brush for a write-off status: "0" gives #EE524D and "1" gives #00D389. A null value, any
 * other status or an exception gives a null brush.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System.Windows.Media;

namespace DaldaNex
{
    public class WaterStatusColorConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            SolidColorBrush brushStatus = null;
            if (value == null)
            {
                return brushStatus;
            }
            try
            {
                // The status is compared after ToString, so an int 1 and the string "1" both
                // match, but "01" does not.
                string status = value.ToString();
                if (status.Equals("0"))
                {
                    //未核销
                    brushStatus = UtilityHelper.GetSolidColorBrush("#EE524D");
                }
                else if (status.Equals("1"))
                {
                    //已核销
                    brushStatus = UtilityHelper.GetSolidColorBrush("#00D389");
                }
            }
            catch (Exception e)
            {
                brushStatus = null;
                e.Message.ToString();
                return brushStatus;
            }
            // Statuses other than "0" and "1" skip both branches and return the null brush set at
            // the start.
            return brushStatus;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

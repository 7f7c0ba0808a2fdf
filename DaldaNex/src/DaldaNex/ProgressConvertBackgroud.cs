/*
 * Colours a progress step by comparing its step id (first binding value) with the current progress
 * status (second). Steps start from the #D3D3D3 brush and switch to #5d9cec according to the
 * switch below. Fewer than two values, a null element or an unknown step id keep #D3D3D3, while an
 * exception gives null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using DaldaNex.Helper;
using System.Windows.Media;

namespace DaldaNex
{
    public class ProgressConvertBackgroud : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Created before the checks so every early exit and the unknown-step default share
            // this brush.
            SolidColorBrush strBrush = UtilityHelper.GetSolidColorBrush("#D3D3D3");
            if (value == null)
            {
                return strBrush;
            }
            string progressId, progressStatus;
            try
            {
                progressId = string.Empty;
                progressStatus = string.Empty;
                // Checking Length first avoids an index exception for a single-value binding and
                // returns the default brush instead of null.
                if (value.Length < 2)
                {
                    return strBrush;
                }
                else if (value[0] == null || value[1] == null)
                {
                    return strBrush;
                }
                progressId = value[0].ToString();
                progressStatus = value[1].ToString();
                // A step stays grey only while the status names an earlier step. With status "2",
                // steps 1 and 2 take #5d9cec and step 3 stays #D3D3D3. With status "3", or any
                // status other than "1" and "2" such as "0" or empty, all three steps take
                // #5d9cec.
                switch (progressId)
                {
                    case "1":
                        strBrush = UtilityHelper.GetSolidColorBrush("#5d9cec");
                        break;
                    case "2":
                        if (progressStatus == "1")
                        {
                            strBrush = UtilityHelper.GetSolidColorBrush("#D3D3D3");
                        }
                        else
                        {
                            strBrush = UtilityHelper.GetSolidColorBrush("#5d9cec");
                        }
                        break;
                    case "3":
                        if (progressStatus == "1" || progressStatus == "2")
                        {
                            strBrush = UtilityHelper.GetSolidColorBrush("#D3D3D3");
                        }
                        else
                        {
                            strBrush = UtilityHelper.GetSolidColorBrush("#5d9cec");
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return strBrush;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Gives tooltip text for a claim flag: 0 reads "双击领取" (double-click to claim), and every other
 * integer reads "已领取".
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 字体状态转换
    /// </summary>
    public class ToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            if (value==null)
            {
               // Null is treated as already claimed, the opposite of StateConverter, which reads
               // null as not claimed.
               return "已领取";            
             }
            try
            {
            // Starts at the claimed text, so integers such as 2 or -1 also read "已领取".
            string state = "已领取"; 
            int type = int.Parse(value.ToString());
            if (type == 1)
            {
                state = "已领取";
                
            }
            else if (type == 0)
            {
                state = "双击领取";
             }
            return state;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Non-numeric input gets the bare "领取" text, which differs from both parsed
                // results.
                return "领取";
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

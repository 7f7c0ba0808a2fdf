/*
 * Labels a claim flag: 1 reads "已领取" (claimed), and 0, null or non-numeric input read "未领取" (not
 * claimed).
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 字体状态转换
    /// </summary>
    public class StateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            if (value==null)
            {
               return "未领取";            
             }
            try
            {
            // The default before parsing is "已领取", so any integer other than 0, such as 2 or -1,
            // also reads as claimed.
            string state = "已领取"; 
            int type = int.Parse(value.ToString());
            if (type == 1)
            {
                state = "已领取";
                
            }
            else if (type == 0)
            {
                state = "未领取";
             }
            return state;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                // Non-numeric text such as "abc" lands here and reads the same as null.
                return "未领取";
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

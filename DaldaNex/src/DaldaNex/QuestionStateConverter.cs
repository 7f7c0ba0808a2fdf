/*
 * Four one-way converters for question rows: a numeric state becomes a brush or a label, and a
 * boolean accept flag becomes a label or a brush. Each one parses value.ToString(), so strings
 * such as "1" or "True" work as well as ints and bools. Null input returns null. A parse failure
 * falls back to the same result as the default branch: the #ee524d brush, the "待处理" label or the
 * "未接单" label. Colours are built from hex strings through UtilityHelper.GetSolidColorBrush, except
 * state 2, which uses the named colour green.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DaldaNex.Helper;

namespace DaldaNex
{
    /// <summary>
    /// 问题状态颜色转换
    /// </summary> 
    public class QuestionStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            SolidColorBrush brush=null;
            if (value==null)
            {
                return null;
            }
            
            try
            {
                // int.Parse throws for text such as "1.5" or "abc", and the catch then returns the
                // #ee524d brush. Negative values and values above 2 take the else branch and get
                // that same brush.
                int state = int.Parse(value.ToString());
                if (state == 0)
                {
                    brush = UtilityHelper.GetSolidColorBrush("#ee524d");
                    
                }
                else if (state == 1)
                {                   
                    brush = UtilityHelper.GetSolidColorBrush("#00d389");                   
                }
                else if (state == 2)
                {
                    // Here ColorConverter parses the named colour "green" instead of a hex string,
                    // building a new brush on each call.
                    brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("green"));
                }
                else
                {
                    brush = UtilityHelper.GetSolidColorBrush("#ee524d");
                }
                return brush;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return UtilityHelper.GetSolidColorBrush("#ee524d");
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 问题状态文字转换
    /// </summary>
    public class QuestionStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return null;
            }
            try
            {
                
                // State 1 reads "已办结" and state 2 reads "已结案". State 0, any other integer and any
                // unparsable text all read "待处理".
                int state = int.Parse(value.ToString());                
                if (state == 0)
                {
                    return "待处理";
                }
                else if (state == 1)
                {
                    return "已办结";
                }
                else if (state == 2)
                {
                    return "已结案";
                }
                else 
                {
                    return "待处理";
                }
                
                
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return "待处理";
               
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 问题接单状态转换
    /// </summary>
    public class QuestionAcceptConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            // Initialised to the not-accepted label so the catch branch can return it when parsing
            // fails.
            string str = "未接单";
            if (value==null)
            {
                return null;
            }

            try
            {
            // bool.Parse accepts "True" or "false" in any letter case, but not "1" or "0". Those
            // throw, and the catch returns "未接单".
            bool isAccept = bool.Parse(value.ToString());           
            if (isAccept)
            {
                str = "已接单";
            }
            else 
            {
                str = "未接单";
            }
            return str;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return str;
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 问题接单状态颜色转换
    /// </summary>
    public class QuestionAcceptColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, System.Globalization.CultureInfo language)
        {
            SolidColorBrush brush = null;
            if (value == null)
            {
                return null;
            }

            try
            {
                // Uses the same parse as QuestionAcceptConverter, so "0" and "1" strings land in
                // the catch and get the #ee524d brush, just like false.
                bool isAccept = bool.Parse(value.ToString());
                if (isAccept)
                {
                    brush = UtilityHelper.GetSolidColorBrush("#00d389");

                }
                else
                {
                    brush = UtilityHelper.GetSolidColorBrush("#ee524d");
                }
                return brush;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return UtilityHelper.GetSolidColorBrush("#ee524d");
            }
        }

        //反向转换器  
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

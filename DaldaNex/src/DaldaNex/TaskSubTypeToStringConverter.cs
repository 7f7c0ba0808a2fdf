/*
 * Labels a task by its subtype string: "2001" and "1001" each get their own label. Every other
 * subtype, a null value, or a non-string value that fails the cast gets the generic other-task
 * label.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DaldaNex
{
    /// <summary>
    /// 根据任务子类型将相应的详情按钮显示
    /// </summary>
    public class TaskSubTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value != null)
            {
                try
                {
                    // This is a direct cast, so an int 2001 throws, is caught, and falls through
                    // to the final return of the generic label.
                    string taskSubType = (string)value;
                    switch (taskSubType)
                    {
                        case "2001":
                            return "方案报价";
                        case "1001":
                            return "合同任务";
                        default:
                            return "其他任务";
                    }
                }
                catch (Exception)
                {

                }
            }
            return "其他任务";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Maps a question's numeric state, plus a second bound value for states 1 and 4, to a Chinese
 * status label for a WPF multi-binding. The first value is parsed as an integer. For state 1,
 * whether the second value's text is empty picks "待处理" or "处理中". For state 4, the same test picks
 * "退单待撤单" or "已退单". A state outside -1 to 5 gives an empty string, while a null array or null
 * first value gives null.
 */
using System;
using System.Windows.Data;

namespace DaldaNex
{
    /// <summary>
    /// 提问状态显示转换
    /// </summary> 
    public class AskQuestionStateConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // Starts empty, so an unlisted state, or a parse failure caught below, yields an empty
            // string rather than null.
            string state = string.Empty;
            if (value == null)
            {
                return null;
            }

            try
            {
                if (value[0] == null)
                {
                    return null;
                }
                // Non-numeric text such as "abc" throws here, and the catch returns the
                // still-empty state.
                int realState = int.Parse(value[0].ToString());                
                if (realState == -1 || realState == 0) //待处理
                {
                    state = "未分配";
                }
                else if (realState == 1) //处理中
                {
                    // value[1] is read only for states 1 and 4. A one-element array throws
                    // IndexOutOfRangeException, which the catch turns into an empty string.
                    if (value[1] == null)
                    {
                        return null;
                    }
                    if (!string.IsNullOrEmpty(value[1].ToString())) //已接单
                    {
                        state = "处理中";
                    }
                    else //已分配未接单
                    {
                        state = "待处理";
                    }
                }
                else if (realState == 2) //待结案
                {
                    state = "待结案";
                }
                else if (realState == 3) //已结案
                {
                    state = "已结案";
                }
                else if (realState == 4) //已退单
                {
                    // Same test as state 1: non-empty text gives "已退单", empty text gives "退单待撤单",
                    // and a null second value gives null.
                    if (value[1] == null)
                    {
                        return null;
                    }
                    if (!string.IsNullOrEmpty(value[1].ToString()))
                    {
                        state = "已退单";
                    }
                    else
                    {
                        state = "退单待撤单";
                    }
                }
                else if (realState == 5) //已撤单
                {
                    state = "已撤单";
                }

                return state;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                return state;
            }
        }

        //反向转换器  
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotSupportedException();
        }
    }
}

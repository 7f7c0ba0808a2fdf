/*
 * Picks a status brush for a multi-binding whose first value is an integer status and whose second
 * is a content value that only some statuses read. Statuses -1, 0 and 1 map to the #EE524D brush,
 * 2 to #00D389, and 3 and 5 to #919191. Status 4 maps to #00D389 when the content is non-empty and
 * to #919191 otherwise. Any other status gives a null brush, and any exception is swallowed and
 * also returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class AskQuestionStateColorConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo language)
        {
            SolidColorBrush strBrush = null;
            if (value == null)
            {
                return null;
            }
            try
            {
                if (value[0]==null)
	            {
                    return null;
	            }
                // int.Parse runs on the text form, so a string "2" and a boxed int 2 both work.
                // Text such as "abc" throws, and the catch returns null.
                int status = int.Parse(value[0].ToString());
                if (status == -1)
                {
                    strBrush = UtilityHelper.GetSolidColorBrush("#EE524D");
                }
                else if (status == 0 || status == 1)
                {
                    // For statuses 0 and 1 the second binding value must be non-null or no brush
                    // is returned. Status -1 never reads it. A one-element array makes this
                    // indexing throw, which also ends in null.
                    if (value[1] == null)
                    {
                        return null;
                    }
                    string content = value[1].ToString();
                    if (!string.IsNullOrEmpty(content))
                    {
                        strBrush = UtilityHelper.GetSolidColorBrush("#EE524D");
                    }
                    else
                    {
                        strBrush = UtilityHelper.GetSolidColorBrush("#EE524D");
                    }
                }
                else if (status == 2)
                {
                    strBrush = UtilityHelper.GetSolidColorBrush("#00D389");
                }
                else if (status == 3)
                {
                    strBrush = UtilityHelper.GetSolidColorBrush("#919191");
                }
                else if (status == 4)
                {
                    // Status 4 colours by the content: content "abc" gives #00D389, and an empty
                    // string gives #919191.
                    if (value[1] == null)
                    {
                        return null;
                    }
                    string content = value[1].ToString();
                    if (!string.IsNullOrEmpty(content))
                    {
                        strBrush = UtilityHelper.GetSolidColorBrush("#00D389");
                    }
                    else
                    {
                        strBrush = UtilityHelper.GetSolidColorBrush("#919191");
                    }
                }
                else if (status == 5)
                {
                    strBrush = UtilityHelper.GetSolidColorBrush("#919191");
                }
                // A status outside -1 to 5, for example 6, matches no branch and leaves strBrush
                // unset, so null is returned.
                return strBrush;
            }
            catch (Exception e)
            {
                e.Message.ToString();
                return null;
            }
        }

        /// <summary>
        /// Only one-way binding is supported; a two-way binding that calls back hits this throw.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Builds a member display name from an account (first binding value) and an id (second), formatted
 * as account(id) when both are present. A null values array gives an empty string, and both
 * elements null gives null. An exception is logged through Global.Log and yields an empty string.
 */
using System;

using System.Windows.Data;
using DaldaNex.DataModel;

namespace DaldaNex
{
    public class AtMemberNameConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                // With only one element, reading value[1] throws and the catch returns an empty
                // string.
                if (value[0] == null && value[1] == null)
                {
                    return null;
                }
                string strShowName = string.Empty;
                string strAccount = string.Empty;
                string recordId = string.Empty;
                if (value[0] != null)
                {
                    strAccount = value[0].ToString();
                }
                if (value[1] != null)
                {
                    recordId = value[1].ToString();
                }
                // For example, account "acct" with id "42" shows "acct(42)". An empty account
                // shows just "42", and an empty id leaves "acct".
                if (!string.IsNullOrEmpty(strAccount))
                {
                    strShowName = strAccount;
                    if (!string.IsNullOrEmpty(recordId))
                    {
                        strShowName = strShowName + "(" + recordId + ")";
                    }
                }
                else
                {
                    strShowName = recordId;
                }
                return strShowName;
            }
            catch (Exception e)
            {
                Global.Log.Error("@成员列表转换异常：" + e.Message);
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

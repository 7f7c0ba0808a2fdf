/*
 * Chooses a conversation title, keeping the bound title unless it is empty, contains
 * MainProtocols.Prefix_FindExpertGroup or equals the unnamed-group placeholder. In those cases it
 * fetches the expert detail for the account from Global.HttpClient and uses that title instead.
 * The account is cut at the first ASCII or full-width at sign before the lookup. Null inputs give
 * an empty string, as does any exception from the lookup.
 */
using System;
using System.Linq;
using System.Windows.Data;
using DaldaNex.Helper;
using DaldaNex.DataModel;

namespace DaldaNex
{
    public class FindExpertTitleStringConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return string.Empty;
            }
            try
            {
                string titleValue = string.Empty;
                if (value[0] == null || value[1] == null)
                {
                    return titleValue;
                }
                titleValue = value[0].ToString();
                string titleAccount = value[1].ToString();
                if (string.IsNullOrEmpty(titleValue) ||
                    titleValue.Contains(MainProtocols.Prefix_FindExpertGroup) ||
                    titleValue.Equals("未命名群组"))
                {

                    // For example, account "expert01@host" is looked up as "expert01". The ASCII @
                    // is checked first, so the full-width ＠ is used only when no ASCII one is
                    // present.
                    if (titleAccount.IndexOf("@") >= 0)
                    {
                        titleAccount = titleAccount.Substring(0, titleAccount.IndexOf("@"));
                    }
                    else if (titleAccount.IndexOf("＠") >= 0)
                    {
                        titleAccount = titleAccount.Substring(0, titleAccount.IndexOf("＠"));
                    }
                    ExpertDetail expert = Global.HttpClient.GetExpertDetail(titleAccount);
                    // When the lookup returns null, the original title is kept, even if it is
                    // empty or still holds the prefix.
                    titleValue = expert == null ? titleValue : expert.Title;
                }
                return titleValue;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

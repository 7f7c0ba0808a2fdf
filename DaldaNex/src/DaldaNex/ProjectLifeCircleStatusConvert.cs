/*
 * Maps a project lifecycle stage code from 0 to 7 to its stage label. Any other non-null value,
 * for example "8" or "-1", falls to the default and shows the stage 0 label, so an unknown stage
 * looks like a newly started project. Only a null value gives null.
 */
using System;
using DaldaNex.Helper;

namespace DaldaNex
{
    public class ProjectLifeCircleStatusConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            string keyValue = string.Empty;
            if (value == null)
            {
                return null;
            }
            try
            {
                // ToString lets an int stage and a string stage both work, but "07" does not match
                // "7" and shows the stage 0 label.
                string status = value.ToString();
                switch (status)
			    {
				    case "0":
				        keyValue = "项目开始";
                        break;
                    case "1":
                        keyValue = "方案报价";
                        break;
                    case "2":
                        keyValue = "合同";
                        break;
                    case "3":
                        keyValue = "发货";
                        break;
                    case "4":
                        keyValue = "实施";
                        break;
                    case "5":
                        keyValue = "竣工验收";
                        break;
                    case "6":
                        keyValue = "财务到帐";
                        break;
                    case "7":
                        keyValue = "奖励发放";
                        break;
                    default:
                        keyValue = "项目开始";
                        break;
			    }
                return keyValue;
            }
            catch (Exception e)
            {
                e.Message.ToString();
                // keyValue is still empty when the exception comes before the switch, so the catch
                // returns an empty string.
                return keyValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

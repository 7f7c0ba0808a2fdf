/*
 * Translates a coded field value into a display label, using the first multi-binding value as a
 * field key and the second as the code to look up. The outer switch on the key picks one code
 * table, and each inner switch or if-chain maps the code string to a fixed label. An unknown key,
 * an unknown code, null or empty input, or a thrown exception each produce null rather than a
 * label, so the bound text shows nothing instead of a raw code. Matching is exact and
 * case-sensitive on the string forms, so a code of " 1" or "01" finds no label.
 */
using System;
using System.Windows.Data;

namespace DaldaNex
{
    public class BusinessStateConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            if (value == null)
            {
                return null;
            }
            // Set inside the try so every early return and every case starts from empty strings.
            // conversionValue is returned only after a case has set it.
            string keyValue, tbValue, conversionValue;
            try
            {
                keyValue = string.Empty;
                tbValue = string.Empty;
                conversionValue = string.Empty;
                // Both the key and the code must be present. With fewer than two elements the
                // indexing throws and the catch returns null.
                if (value[0] == null || value[1] == null)
                {
                    return null;
                }
                // Both sides are compared as strings, so an integer 3 bound as the code matches
                // case "3" through ToString.
                keyValue = value[0].ToString();
                tbValue = value[1].ToString();
                // An empty code is treated like a missing one, so a field left blank in the data
                // shows nothing.
                if (string.IsNullOrEmpty(tbValue))
                {
                    return null;
                }
                // Key names must match exactly. A key not listed below reaches the outer default
                // and gives null.
                switch (keyValue)
                {
                    // Industry codes 1 through 8 each have one label. A code such as "9" or "0"
                    // hits the inner default, which returns null at once instead of breaking out.
                    case "tbCustomerIndustry":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "党政军行业";
                                break;
                            case "2":
                                conversionValue = "金融行业";
                                break;
                            case "3":
                                conversionValue = "销售型企业";
                                break;
                            case "4":
                                conversionValue = "制造业";
                                break;
                            case "5":
                                conversionValue = "能源矿业";
                                break;
                            case "6":
                                conversionValue = "IT互联网传媒";
                                break;
                            case "7":
                                conversionValue = "医疗卫生行业";
                                break;
                            case "8":
                                conversionValue = "校园";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // Coverage area has four codes, 1 to 4; for example, code "3" returns 跨本地网.
                    case "tbBusinessCoverArea":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "本分局(县市)";
                                break;
                            case "2":
                                conversionValue = "本地网";
                                break;
                            case "3":
                                conversionValue = "跨本地网";
                                break;
                            case "4":
                                conversionValue = "跨省";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // Contact type uses codes 1 to 3, with code 3 as the catch-all label.
                    case "tbContactorType":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "决策人";
                                break;
                            case "2":
                                conversionValue = "执行人";
                                break;
                            case "3":
                                conversionValue = "其它";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // Project type uses codes 1 to 8, laid out the same way as the industry table.
                    case "tbBusinessProjectType":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "手机行业应用项目";
                                break;
                            case "2":
                                conversionValue = "物联网项目";
                                break;
                            case "3":
                                conversionValue = "ICT项目";
                                break;
                            case "4":
                                conversionValue = "全球眼项目";
                                break;
                            case "5":
                                conversionValue = "驻地网项目";
                                break;
                            case "6":
                                conversionValue = "呼叫中心项目";
                                break;
                            case "7":
                                conversionValue = "传统组网型项目";
                                break;
                            case "8":
                                conversionValue = "其他综合项目";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // Importance codes 1 to 3 map to long labels that include the revenue and
                    // subscriber thresholds of each level. The result can be much longer than the
                    // other labels.
                    case "tbImportance":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "重大：为综合年收入预测（包括一次性收入）达到100万元以上（含100万元），或者移动用户签约入网数在500人以上（含500人）";
                                break;
                            case "2":
                                conversionValue = "重要：为年综合收入预测在50-100万元（含50万元）之间，或者移动用户签约入网数在100-500人之间（含100人）";
                                break;
                            case "3":
                                conversionValue = "普通：为年综合收入预测在3-50万元，或者移动用户签约入网数在10-100人之间（含10人）";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // Business type uses codes 1 to 5, with code 5 as the catch-all label.
                    case "tbBusinessType":
                        switch (tbValue)
                        {
                            case "1":
                                conversionValue = "4G及行业应用";
                                break;
                            case "2":
                                conversionValue = "固网及ICT业务";
                                break;
                            case "3":
                                conversionValue = "增值业务及其他";
                                break;
                            case "4":
                                conversionValue = "O2O拓展";
                                break;
                            case "5":
                                conversionValue = "其他";
                                break;
                            default:
                                return null;
                        }
                        break;
                    // This and the flag fields that follow take only "0" or "1". Any other text,
                    // such as "2" or "true", returns null.
                    case "RecruitBid":
                        if (tbValue == "0")
                        {
                            conversionValue = "否";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "是";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    case "Brace":
                        if (tbValue == "0")
                        {
                            conversionValue = "否";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "是";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    // BusinessAction takes the same two codes but maps them to its own pair of
                    // labels instead of the shared pair the other flags use.
                    case "BusinessAction":
                        if (tbValue == "0")
                        {
                            conversionValue = "售中";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "售前";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    case "RevitalizeOld":
                        if (tbValue == "0")
                        {
                            conversionValue = "否";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "是";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    case "EmployeeConstruction":
                        if (tbValue == "0")
                        {
                            conversionValue = "否";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "是";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    case "BusinessTrue":
                        if (tbValue == "0")
                        {
                            conversionValue = "否";
                        }
                        else if (tbValue == "1")
                        {
                            conversionValue = "是";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    // BusinessBaseType checks "1" before "0", but as with the other flags, only
                    // these two codes have labels.
                    case "BusinessBaseType":
                        if (tbValue == "1")
                        {
                            conversionValue = "行客";
                        }
                        else if (tbValue == "0")
                        {
                            conversionValue = "小微";
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    default:
                        return null;
                }
                // Reached only through a break, and every break follows a case that assigned a
                // label, so the initial empty string is never returned.
                return conversionValue;
            }
            catch (Exception)
            {
                // Exceptions from indexing or ToString are dropped without logging, unlike the
                // member-name converter, which logs them.
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

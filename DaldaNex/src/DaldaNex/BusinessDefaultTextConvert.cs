/*
 * Turns a field key and its bound value into the text a business-opportunity input shows. When the
 * value is empty, the text is a fixed prompt for that field; otherwise the value itself is shown.
 * The binding supplies the key as value[0] and the field content as value[1]. The one exception is
 * "tbProjectType": it maps a numeric code to a category name instead of passing the value through.
 */
using DaldaNex.DataModel;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace DaldaNex
{
    /// <summary>
    /// 商机输入验证提示语
    /// </summary>
    public class BusinessDefaultTextConvert : IMultiValueConverter
    {
        /// <summary>
        /// Reads value[0] as the field key and value[1] as the field content. The array length is
        /// never checked, so a binding with fewer than two values throws inside the try and returns
        /// the empty string from the catch.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            string path = string.Empty;
            // A null array, a null key or value, or an empty key all return the empty string
            // before any field is matched.
            if (value == null)
            {
                return path;
            }
            try
            {
                string showPath = string.Empty;
                string valuePath = string.Empty;
                // A null field value stops here instead of being treated as empty, so the prompt
                // is not shown in that case.
                if (value[0] == null || value[1] == null)
                {
                    return path;
                }
                showPath = value[0].ToString();
                if (string.IsNullOrEmpty(showPath))
                {
                    return path;
                }
                // ToString turns any bound type into text, so a number bound here is compared and
                // echoed as its string form.
                valuePath = value[1].ToString();
                // Most cases follow the same rule: an empty value gives the field's prompt, and
                // any other value is returned unchanged.
                switch (showPath)
                {
                    case "tbCustomerAddress":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请输入客户详细地址";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbBusinessDesc":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请描述商机详情，文字少于1000字";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbSalesPersonNo":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请输入营业员编号";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;

                    case "tbCustomerIndustry":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择行业类型";
                        }
                        else
                        {

                            path = valuePath;
                        }
                        break;
                    case "tbCustomerInvestmentExpect":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            // For the investment field, the prompt is a unit label rather than a
                            // request to fill in the field.
                            path = "单位元";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbBusinessCoverArea":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择范围";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbContactorType":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择联系人类型";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbBusinessProjectType":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择项目业务类型";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbImportance":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择重要程度";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbBusinessType":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择业务种类";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbRemarks":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            // For the remarks field, an empty value shows a placeholder instead of
                            // a request for input.
                            path = "无";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    // This case maps codes instead of echoing the value. The text "1" through "19"
                    // each map to a fixed category name; for example "4" gives "WLAN(无线覆盖)". Any
                    // other text, including an empty string or "0", falls to the default prompt.
                    case "tbProjectType":
                        switch (valuePath)
                        {

                            case "1":
                                path = "综合布线";
                                break;
                            case "2":
                                path = "机房整改";
                                break;
                            case "3":
                                path = "线路整改";
                                break;
                            case "4":
                                path = "WLAN(无线覆盖)";
                                break;
                            case "5":
                                path = "道闸识别";
                                break;
                            case "6":
                                path = "会议通";
                                break;
                            case "7":
                                path = "监控";
                                break;
                            case "8":
                                path = "软件开发";
                                break;
                            case "9":
                                path = "弱电工程";
                                break;
                            case "10":
                                path = "设备维护";
                                break;
                            case "11":
                                path = "视联网";
                                break;
                            case "12":
                                path = "网络集成";
                                break;
                            case "13":
                                path = "系统集成";
                                break;
                            case "14":
                                path = "云主机";
                                break;
                            case "15":
                                path = "IWIFI";
                                break;
                            case "16":
                                path = "电子围栏";
                                break;
                            case "17":
                                path = "网络工程";
                                break;
                            case "18":
                                path = "网络整改";
                                break;
                            case "19":
                                path = "其它";
                                break;
                            // Catches every unlisted code, including the empty value, so this
                            // field always shows either a category name or the prompt.
                            default:
                                path = "请选择项目分类";
                                break;
                        }

                        break;
                    case "tbProjectProperty":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择项目属性";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbProjectModleType":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择项目模式类别";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbBusinessStatue":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            path = "请选择商机状态";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    case "tbProjectRemarks":
                        if (string.IsNullOrEmpty(valuePath))
                        {
                            // Like tbRemarks, an empty project remark shows the same placeholder.
                            path = "无";
                        }
                        else
                        {
                            path = valuePath;
                        }
                        break;
                    default:
                        // An unrecognised field key returns null rather than the empty string, so
                        // the target gets no text from this converter.
                        return null;
                  
                }
                return path;
            }
            catch (Exception ex)
            {
                // Returns path as it stood when the exception was raised, which is the empty
                // string for every throw that can occur before a case assigns it.
                return path;
            }
        }
        /// <summary>
        /// One-way only; the binding must not push edits back through this converter.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

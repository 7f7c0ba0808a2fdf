/*
 * Turns a stored type code into the display text of a dictionary entry for a business-opportunity
 * field. The field key in value[0] picks both a prompt and a lookup list from DictionaryHelper,
 * value[2] holds the stored code, and value[1] equal to "view" marks read-only display. A code
 * that is found gives the entry's DisplayText. A code that is not found gives an empty string.
 * With no code, the prompt is shown in edit mode and null in view mode. The "tbJYDY" key works
 * differently and builds its text from the business unit source.
 */
using DaldaNex.DataModel;
using DaldaNex.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows;

namespace DaldaNex
{
    public class BusinessTypeTextConvert : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            string path = string.Empty;
            if (value == null)
            {
                return path;
            }
            try
            {
                // Needs three values: key, mode and code. value[2] is not checked for null, so a
                // null code throws at its ToString and the catch returns the empty string.
                if(value.Length < 3)
                {
                    return path;
                }
                string showPath = string.Empty;
                string valuePath = string.Empty;
                string typeValue = string.Empty;
                if (value[0] == null || value[1] == null)
                {
                    return path;
                }
                showPath = value[0].ToString();
                if (string.IsNullOrEmpty(showPath))
                {
                    return path;
                }
                valuePath = value[1].ToString();
                typeValue = value[2].ToString();
                // Starts as an empty list, so an unrecognised key still reaches the lookup below.
                // It then yields an empty string for any code, or the empty path when there is no
                // code.
                List<BusinessCommonType> list = new List<BusinessCommonType>();
                // Each normal case only sets the prompt and the list to search. The search itself
                // happens after the switch.
                switch (showPath)
                {
                    case "tbCustomerIndustry":
                        path = "请选择行业类型";
                        list = DictionaryHelper.CustomerIndustryTypeList;
                        break;
                    case "tbBusinessCoverArea":
                        path = "请选择业务覆盖地区范围";
                        list = DictionaryHelper.BusinessCoverAreaTypeList;
                        break;
                    case "tbContactorType":
                        path = "请选择联系人类型";
                        list = DictionaryHelper.ContactorTypeList;
                        break;
                    case "tbBusinessProjectType":
                        path = "请选择项目业务类型";
                        list = DictionaryHelper.BusinessProjectTypeList;
                        break;
                    case "tbImportance":
                        path = "请选择重要程度";
                        list = DictionaryHelper.ImportanceTypeList;
                        break;
                    case "tbBusinessType":
                        path = "请选择业务种类";
                        list = DictionaryHelper.BusinessTypeList;
                        break;
                    case "tbProjectType":
                        path = "请选择项目分类";
                        list = DictionaryHelper.ProjectTypeList;
                        break;
                    case "tbProjectProperty":
                        path = "请选择项目属性";
                        list = DictionaryHelper.ProjectPropertyList;
                        break;
                    case "tbProjectModleType":
                        path = "请选择项目模式类别";
                        list = DictionaryHelper.ProjectModleTypeList;
                        break;
                    case "tbBusinessStatue":
                        path = "请选择商机状态";
                        list = DictionaryHelper.BusinessStatueTypeList;
                        break;
                    // For business units with a code, the text is the company name followed by the
                    // matching unit's DisplayText. When no unit matches, only the company name is
                    // shown. This case returns directly and never uses the shared lookup.
                    case "tbJYDY":
                        path = "请选择经营单元";
                        if (!string.IsNullOrEmpty(typeValue))
                        {
                            // Without a loaded business unit source there is nothing to show, so
                            // null is returned even when a code exists.
                            if (DictionaryHelper.BusinessUnitSource == null) return null;
                            path = DictionaryHelper.BusinessUnitSource.CompanyName;
                            var unit = DictionaryHelper.BusinessUnitSource.BusinessUnitList.Where(p => p.Value == typeValue).FirstOrDefault();
                            if (unit != null)
                            {
                                path += unit.DisplayText;
                            }
                            return path;
                        }
                        else if (valuePath.Equals("view"))
                        {
                            return null;
                        }
                        return path;
                    default:
                        break;
                }
                // With a code present, the match is an exact string comparison on Value, and the
                // first match wins. For example, a code with no matching entry makes path empty,
                // which replaces the prompt.
                if (!string.IsNullOrEmpty(typeValue))
                {
                    var item = list.Where(p => p.Value == typeValue).FirstOrDefault();
                    if (item != null)
                    {
                        path = item.DisplayText;
                    }
                    else
                    {
                        path = string.Empty;
                    }
                }
                else
                {
                    // An empty code in view mode yields null. In edit mode the prompt chosen by
                    // the switch is kept.
                    if (valuePath.Equals("view"))
                        return null;
                }
                return path;
            }
            catch (Exception ex)
            {
                // Returns whatever path held when the exception was raised: the empty string
                // before the switch, or a prompt if it failed later.
                return path;
            }
        }

        private string GetDisplayTextyByType(string type, string typeValue)
        {
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo language)
        {
            throw new NotImplementedException();
        }
    }
}

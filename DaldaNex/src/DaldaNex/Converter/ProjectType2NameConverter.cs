/*
 * Maps a project classification code to its Chinese category name for display. "1001" and "1002"
 * each have a name. Any other string, or a non-string value, gives an empty string.
 */
using DaldaNex.Helper;
using System;
using System.Windows.Data;

namespace DaldaNex.Converter
{
    /// <summary>
    /// 项目分类到项目分类中文名称的转换器
    /// </summary>
    public class ProjectType2NameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            
            // The as-cast yields null for both null and non-string values, such as a boxed int
            // 1001, so these return "" without trying a match.
            if (value as string == null)
                return "";

            try
            {
                var v=value as string;
                var projecttype = v;

                // The comparison is exact and ordinal, so "1001 " or "01001" match neither code.
                if (projecttype == "1001")
                    return "组网类";
                else if (projecttype == "1002")
                    return "非组网类";

                return "";
                
            }
            catch(Exception)
            { }

            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo language)
        {
            // One-way only.
            throw new NotImplementedException();
        }

    }
}

/*
 * Thin wrappers over Newtonsoft JObject lookups. invokeRicherPost reads its status through
 * Object2Value, where a missing field yields an empty string and so fails the "0" check, and it
 * reads its records through Object2Array.
 */
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    /// <summary>
    /// JSON 解析辅助
    /// </summary>
    public class JsonParser
    {
        public static JObject String2Object(string json)
        {
            return JObject.Parse(json);
        }

        /// <summary>
        /// 取字段值；字段不存在时返回空串
        /// </summary>
        public static string Object2Value(JObject obj, string key)
        {
            return obj[key] != null ? obj[key].ToString() : string.Empty;
        }

        /// <summary>
        /// 取数组字段；字段不存在时返回空数组
        /// </summary>
        public static JArray Object2Array(JObject obj, string key)
        {
            // The field's text is parsed again, so a field that holds anything but a JSON array
            // throws here.
            return obj[key] != null ? JArray.Parse(obj[key].ToString()) : new JArray();
        }

        /// <summary>
        /// 记录请求地址、参数和错误
        /// </summary>
        public static void PrintParas(string url, string paras, string error)
        {
            Global.Log.Error("url:" + url + " paras:" + paras + " error:" + error);
        }
    }
}

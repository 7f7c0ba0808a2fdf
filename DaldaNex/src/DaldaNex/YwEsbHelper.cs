/*
 * Posts an attachment list together with the current token as a JSON body to a path under the
 * service base URL.
 */
using DaldaNex.BaseClass;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    public class YwEsbHelper
    {
        /// <summary>
        /// 提交附件列表（FILE_ATT：name、md5），result 为应答内容，失败时为空串
        /// </summary>
        public static void MultiFilePost(string path, JArray files, out string result)
        {
            JObject request = new JObject();
            request.Add("token", Global.Ywtoken);
            request.Add("FILE_ATT", files);
            // path is appended to BaseUrl as is, so the separator between them must already be in
            // one of the two.
            result = new HttpWebRequestBase().YwGetHttpResponse(ECUrl.Invoke.BaseUrl + path, request.ToString());
        }
    }
}

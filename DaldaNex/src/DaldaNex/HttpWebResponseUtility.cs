using System.Collections.Generic;
using DaldaNex.BaseClass;
using Newtonsoft.Json.Linq;

namespace DaldaNex
{
    public class HttpWebResponseUtility
    {
        /// <summary>
        /// POST JSON and read the reply's "data" list into records. Returns null when the reply is
        /// empty or its status is not "0".
        /// </summary>
        public static List<MessageCenterRecord> invokeRicherPost(string url, string body)
        {
            string response = new HttpWebRequestBase().YwGetHttpResponse(url, body);
            if (string.IsNullOrEmpty(response))
            {
                return null;
            }
            JObject json = JObject.Parse(response);
            if (JsonParser.Object2Value(json, "status") != "0")
            {
                return null;
            }
            return JsonParser.Object2Array(json, "data").ToObject<List<MessageCenterRecord>>();
        }
    }
}

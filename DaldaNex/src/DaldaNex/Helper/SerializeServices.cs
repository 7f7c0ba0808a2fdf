/*
 * Turns the JSON text in Value into a T with Json.NET; null or empty text returns default(T)
 * without parsing.
 */
using Newtonsoft.Json;

namespace DaldaNex.Helper
{
    /// <summary>
    /// JSON 文本 Value 解析为对象
    /// </summary>
    public class SerializeServices
    {
        public string Value { get; set; }

        public T Deserialize<T>()
        {
            if (string.IsNullOrEmpty(Value))
                return default(T);
            return JsonConvert.DeserializeObject<T>(Value);
        }
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Newtonsoft.Json;

namespace DaldaNex.Helper
{
    /// <summary>
    /// JSON text of the objects kept in the local database (Global.OJson). A StringDictionary is
    /// written as a JSON object of its keys and values.
    /// </summary>
    public class JsonHelper
    {
        public string Serilize(object value)
        {
            StringDictionary dictionary = value as StringDictionary;
            if (dictionary != null)
            {
                Dictionary<string, string> pairs = new Dictionary<string, string>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    pairs[(string)entry.Key] = (string)entry.Value;
                }
                value = pairs;
            }
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Empty text, or the text "null" that Serilize writes for null, gives null.
        /// </summary>
        public T Parse<T>(string json) where T : class
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(T) == typeof(StringDictionary))
            {
                Dictionary<string, string> pairs = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
                if (pairs == null)
                {
                    return null;
                }
                StringDictionary dictionary = new StringDictionary();
                foreach (KeyValuePair<string, string> pair in pairs)
                {
                    dictionary[pair.Key] = pair.Value;
                }
                return dictionary as T;
            }
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

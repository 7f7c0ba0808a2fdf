namespace DaldaNex
{
    public class Utils
    {
        /// <summary>
        /// Writes the message at Info level through Global.Log.
        /// </summary>
        public static void Log(string msg)
        {
            Global.Log.Info(msg);
        }
    }
}

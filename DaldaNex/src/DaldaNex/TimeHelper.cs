using System;

namespace DaldaNex
{
    public class TimeHelper
    {
        /// <summary>
        /// 当前时间（毫秒）
        /// </summary>
        public static long getTick()
        {
            // Counts local time from year one, not from the Unix epoch.
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}

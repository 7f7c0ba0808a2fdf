/*
 * Maps each listed DeviceType to a fixed display string, for example IPhone to "iPhone" and ITOUCH
 * to "iTouch"; any other value falls to the default case.
 */
namespace DaldaNex.Helper
{
    public class DeviceHelper
    {
        /// <summary>
        /// 消息发送设备的显示名；未知设备为空
        /// </summary>
        public static string GetDeviceName(DeviceType type)
        {
            switch (type)
            {
                case DeviceType.IPhone: return "iPhone";
                case DeviceType.Android: return "Android";
                case DeviceType.PC: return "PC";
                case DeviceType.ITOUCH: return "iTouch";
                case DeviceType.IPAD: return "iPad";
                case DeviceType.MAC: return "Mac";
                default: return string.Empty;
            }
        }
    }
}

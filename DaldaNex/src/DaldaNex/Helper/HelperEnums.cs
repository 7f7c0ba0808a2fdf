/*
 * Enums for image-and-text layout and device kind. DeviceType skips 6 to 8 and sets UNKNOWN to 9.
 */
namespace DaldaNex.Helper
{
    /// <summary>
    /// 图文排列方式
    /// </summary>
    public enum ContentPlacement
    {
        TextOverImage = 0,
        ImageLeftTextRight = 1,
        TextLeftImageRight = 2,
    }

    /// <summary>
    /// 设备类型
    /// </summary>
    public enum DeviceType
    {
        IPhone = 0,
        Android = 1,
        PC = 2,
        ITOUCH = 3,
        IPAD = 4,
        MAC = 5,
        UNKNOWN = 9,
    }
}

namespace UnityFramework
{
    /// <summary>
    /// Device models DeviceManager tells apart by their model string.
    /// </summary>
    public enum DeviceModel
    {
        UNKNOW,
        EDITOR,
        DEFAULTANDROID,
        IPHONE1G, IPHONE3G, IPHONE3GS, IPHONE4, IPHONE4S, IPHONE5, IPHONE5C, IPHONE5S,
        IPHONE6, IPHONE6PLUS, IPHONE6S, IPHONESE, IPHONE7, IPHONE7PLUS, IPHONE8, IPHONE8PLUS,
        IPHONEX, IPHONEXR, IPHONEXS, IPHONEXSMax, IPHONE11, IPHONE11Pro, IPHONE11ProMax,
        IPODTOUCH1G, IPODTOUCH2G, IPODTOUCH3G, IPODTOUCH4G, IPODTOUCH5G, IPODTOUCH6G,
        IPAD, IPAD2, IPAD3, IPAD3G, IPAD4, IPAD5, IPAD6,
        IPADMINI, IPADMINI2, IPADMINI3, IPADMINI4, IPADMINI5,
        IPADAIR, IPADAIR2, IPADAIR3,
        IPADPRO, IPADPRO2, IPADPRO3,
    }

    /// <summary>
    /// Picture quality DeviceManager picks from the device's memory and CPU.
    /// </summary>
    public enum QualitySettingCustom
    {
        FAST,
        NORMAL,
        GOOD,
    }
}

namespace UnityFramework
{
    /// <summary>
    /// Network state as DeviceManager reports it: Unknow before the first check, then None, Wifi
    /// (local area network) or MobileNetwork (carrier data).
    /// </summary>
    public enum ENETWORKTYPE
    {
        Unknow,
        None,
        Wifi,
        MobileNetwork,

        NONE = None,
        NotReachable = None,
        ENETWORK_NONE = None,
        G3_4 = MobileNetwork,
    }
}

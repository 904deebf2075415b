namespace Lanrora.BaseClassLibrary.Network
{
    /// <summary>
    /// Numbered from 0, since the Receiver reports the location as a uint.
    /// </summary>
    public enum NetworkLocation
    {
        NetworkLocationDeciding,
        NetworkLocationLAN,
        NetworkLocationInternet
    }

    public enum StoreReachabilityMode
    {
        Unknown,
        LAN,
        Cloud
    }
}

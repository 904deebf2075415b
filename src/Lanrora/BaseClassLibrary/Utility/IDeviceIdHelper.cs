namespace Lanrora.BaseClassLibrary.Utility
{
    public interface IDeviceIdHelper
    {
        /// <summary>
        /// The plain and Json variants store separately, so a caller must read with the variant it
        /// wrote with.
        /// </summary>
        string FetchDeviceId();
        string FetchDeviceIdJson();
        void StoreDeviceId(string deviceId);
        void StoreDeviceIdJson(string deviceId);
    }
}

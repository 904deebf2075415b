/*
 * Plain holder of login details; LoginFinishedEventArgs fills storeUrl from the host of configUrl.
 */
namespace Shared
{
    public class LoginInfo
    {
        public string configUrl;
        public string storeUrl;
        public string serviceRecordId;

        public string secondaryToken;
        public string authDomain;
        public string privateGacsEndPoint;
        public string userSid;
    }
}

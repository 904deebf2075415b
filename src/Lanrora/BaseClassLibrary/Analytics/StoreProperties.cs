/*
 * Holds per-store settings as plain settable properties: a config URL plus boolean flags for cloud
 * accounts, token storage, lease use and several protection features, with no behaviour of its
 * own.
 */
using Newtonsoft.Json;

namespace Lanrora.BaseClassLibrary.Analytics
{
    public class StoreProperties
    {
        public bool IsCloudAccount { get; set; }
        public string ConfigUrl { get; set; }
        public bool AppProtectionActive { get; set; }
        public bool AuthmanLiteSupported { get; set; }
        public bool StoreAuthenticationTokens { get; set; }
        public bool AntiKeyLoggingEnabled { get; set; }
        public bool AntiScreenCaptureEnabled { get; set; }
        public bool ConnectionLeaseEnabled { get; set; }
    }
}

/*
 * JSON label for a returning launch that refreshed its token. It holds the refresh time and the
 * workspace load time, and their sum is serialized as the read-only totalTimeToWorkspace.
 */
using System.Runtime;

namespace Shared
{
    #region DataStorageClasses

    public class RTUTokenRefreshNeededActionLabel : BaseActionLabel
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToRefresh")]
        public double TimeToRefresh;

        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToWorkspace")]
        public double TimeToWorkspace;

        [Newtonsoft.Json.JsonProperty(PropertyName = "totalTimeToWorkspace")]
        public override double TotalTimeToWorkspace => TimeToRefresh + TimeToWorkspace;
    }

    #endregion
}

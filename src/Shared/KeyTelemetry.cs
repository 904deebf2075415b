/*
 * Holds the JSON labels that performance telemetry serializes for flows where a login was needed,
 * with each timing written under a short property name. BaseActionLabel carries a settable total,
 * and the derived label replaces it with a read-only sum of its parts.
 */
namespace Shared
{
    #region DataStorageClasses
    public class LoginNeededActionLabel : BaseActionLabel
    {
        /// <summary>
        /// Written to JSON as a true/false value under the name loginType; the first-time-use flow
        /// sets it to true and the returning-user flow leaves it false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "loginType")]
        public bool IsFTU = false;

        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToAccountWindow")]
        public double TimeToShowAddAccountWindow;

        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToLoginPage")]
        public double TimeToLoginPage;

        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToFinishAuth")]
        public double TimeToFinishAuth;

        [Newtonsoft.Json.JsonProperty(PropertyName = "estimatedIdleTime")]
        public double EstimatedIdleTime;

        [Newtonsoft.Json.JsonProperty(PropertyName = "timeToWorkspace")]
        public double TimeToUsableWorkspace;

        [Newtonsoft.Json.JsonProperty(PropertyName = "numUrlsForAuth")]
        public int NumberOfUrlsNavigatedForAuth;

        [Newtonsoft.Json.JsonProperty(PropertyName = "numUrlsHighIdleTime")]
        public int NumberOfUrlsWithHighIdleTime;

        [Newtonsoft.Json.JsonProperty(PropertyName = "totalTimeToWorkspace")]
        public override double TotalTimeToWorkspace 
        {
            get
            {
                // The add-account window time counts only when positive. For example, login page
                // 2, auth 3, workspace 4 and window 0 give 9, while window 1.5 gives 10.5. A
                // missing event pair yields 0 from CalculateTimeTakenBetweenEvents, so that part
                // is skipped.
                return TimeToLoginPage + TimeToFinishAuth + TimeToUsableWorkspace + (TimeToShowAddAccountWindow>0 ? TimeToShowAddAccountWindow : 0);
            }
        }
    }

    public class BaseActionLabel
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "totalTimeToWorkspace")]
        public virtual double TotalTimeToWorkspace
        {
            get;
            set;
        }
    }
    #endregion
}

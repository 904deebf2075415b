/*
 * Property key names plus fixed category, action and status strings for SaaS launch analytics;
 * SaasAnalyticsEventProperties uses the two key constants in its dictionary.
 */
namespace Lanrora.BaseClassLibrary.SessionAnalyticsEvent
{
    public class SaasAnalyticsConstant
    {
        public const string PROPERTIES_SUCCESS_OR_FAILURE = "successOrFailure";
        public const string PROPERTIES_RESOLUTION = "resolution";
        //Based on the framework
        public const string Category = "App.SaaS";
        public const string Action = "Launch";

        //Status
        public const string SuccessStatusString = "Success";
        public const string FailureStatusString = "Failure";
    }
}

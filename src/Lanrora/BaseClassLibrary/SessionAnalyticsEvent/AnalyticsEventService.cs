using Lanrora.BaseClassLibrary.SessionLaunchEvent;
using Lanrora.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;

namespace Lanrora.BaseClassLibrary.SessionAnalyticsEvent
{
    /// <summary>
    /// Provides services to send SaaS Analytics Events to CAS.
    /// </summary>
    public class AnalyticsEventService
    {
        #region Private Variables And Constants

        private readonly ICtxAnalytics analytics;
        private readonly string configUrl;
        private readonly string serviceRecordId;
        private readonly string username;
        private readonly bool isStoreCASEnabled;

        private const string LaunchComponent = "CWA_Native";
        #endregion

        /// <summary>
        /// Initializes a new instance of the AnalyticsEventService class.
        /// </summary>
        /// <param name="analytics">The instance of ICtxAnalytics used to send analytics events.</param>
        /// <param name="configUrl">The URL of the configuration file.</param>
        /// <param name="serviceRecordId">The unique identifier of the service record.</param>
        /// <param name="username">The username associated with the service.</param>
        /// <param name="isCASEnabled">Flag indicating whether CAS (Obrotro Analytics Service) is enabled for the store.</param>
        /// <exception cref="ArgumentNullException">Thrown when any of the parameters is null or empty.</exception>
        public AnalyticsEventService(ICtxAnalytics analytics, string configUrl, string serviceRecordId, string username, bool isCASEnabled = true)
        {
            // When CAS is disabled, the constructor returns early and leaves the fields unset.
            // SendCASEvent checks the flag before it uses them.
            this.isStoreCASEnabled = isCASEnabled;
            if (!this.isStoreCASEnabled)
            {
                return;
            }

            // Validating the params
            Validator.ValidateObject(analytics, nameof(analytics));
            Validator.ValidateString(configUrl, nameof(configUrl));
            Validator.ValidateString(serviceRecordId, nameof(serviceRecordId));
            Validator.ValidateString(username, nameof(username));

            // Session params
            this.analytics = analytics;
            this.configUrl = configUrl;
            this.serviceRecordId = serviceRecordId;
            this.username = username;
        }

        /// <summary>
        /// Sends an interactive invocation event with application details, user, and device information.
        /// </summary>
        /// <param name="eventCode">Analytics event code for logging the event.</param>
        /// <param name="userSAMAccountName">Username of the application.</param>
        /// <param name="transactionId">Transaction ID for tracking the event.</param>
        /// <param name="saasAppName">Name of the SaaS App.</param>
        /// <param name="statusString">Status of the launch - should be 'true' for success else 'false'.</param>
        public void SendAnalyticsEvent(
            CASEventCode eventCode,
            string userSAMAccountName,
            string transactionId,
            string saasAppName,
            string statusString)
        {
            var saasAnalyticsEventProperties =
                new SaasAnalyticsEventProperties(eventCode)
                {
                    TransactionId = transactionId,
                    UserSAMAccountName = userSAMAccountName,
                    SaasAppName = saasAppName,
                    Time = DateTime.UtcNow,
                    SuccessOrFailure = statusString
                };

            // Every code other than success is also logged as a session-failure event. That call
            // goes through the global CtxAnalytics instance rather than the injected one, and it
            // ignores isStoreCASEnabled.
            if (eventCode != CASEventCode.SaaSApp_Launch_Success)
            {
                CtxAnalytics.GetAnalytics().LogEvent(
                CtxAnalyticsConst.CATEGORY_SESSION_FAILURE,
                CtxAnalyticsConst.ACTION_SAASAPPLAUNCH_FAILURE,
                saasAnalyticsEventProperties.Message,
                1);
            }

            // The CAS event is still attempted for both success and failure, and its boolean
            // result is discarded here.
            SendCASEvent(saasAnalyticsEventProperties);
        }

        /// <summary>
        /// Sends an Analytics event to CAS with the provided SaasAnalyticsEventProperties.
        /// </summary>
        /// <param name="saasAnalyticsEventProperties">The SaasAnalyticsEventProperties to be included in the event</param>
        /// <returns>A boolean indicating whether the event was successfully logged</returns>
        public bool SendCASEvent(SaasAnalyticsEventProperties saasAnalyticsEventProperties)
        {
            if (!this.isStoreCASEnabled)
            {
                return false;
            }

            try
            {
                // Validate the sessionProps
                Validator.ValidateObject(saasAnalyticsEventProperties, nameof(saasAnalyticsEventProperties));
                // The transaction ID must have visible content, or the send is abandoned and false
                // is returned.
                Validator.ValidateString(saasAnalyticsEventProperties.TransactionId, nameof(saasAnalyticsEventProperties.TransactionId));


                var casEventProps = new Dictionary<string, string>()
                {
                    { CtxAnalyticsConst.PROPERTIES_LAUNCH_SOURCE, CtxAnalyticsConst.PROPERTIES_INAPP_LAUNCH },
                    { "store_id", this.serviceRecordId },
                    { "store_url", this.configUrl },
                    { "store_username", this.username },
                    { CtxAnalyticsConst.PROPERTIES_COMPONENT, LaunchComponent },
                };

                // Add throws if the SaaS properties repeat a key from the common set. The catch
                // turns that into false and the event is not sent.
                foreach (var x in saasAnalyticsEventProperties.ToCASPropertiesDictionary())
                {
                    casEventProps.Add(x.Key, x.Value);
                }

                var casEventProperties = casEventProps.Select(pd => new AnalyticsProperty
                {
                    propertyName = pd.Key,
                    propertyValue = pd.Value
                }).ToArray();

                Tracer.Launch.Trace("CAS Event: " + string.Join(", ", casEventProps.Select(p => $"{p.Key} : {p.Value}")));
                // Success means the analytics call returned exactly 1. Any exception along the way
                // is logged and reported as false.
                bool result = analytics.LogEventWithProperties(SaasAnalyticsConstant.Category, SaasAnalyticsConstant.Action, string.Empty, 1,
                    casEventProperties, casEventProperties.Length, true) == 1;

                return result;
            }
            catch (Exception ex)
            {
                Tracer.Launch.Error(ex, "Error occurred while sending CAS event.");
                return false;
            }
        }
    }
}

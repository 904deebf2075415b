/*
 * Builds the property set for one SaaS analytics event from two sources: fields the caller sets,
 * and the type, code, message and resolution looked up from a CASEventCode.
 * ToCASPropertiesDictionary flattens these into string-keyed entries, with most keys named by
 * Analytics.CtxAnalyticsConst.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Lanrora.BaseClassLibrary.SessionAnalyticsEvent;
using static Analytics.CtxAnalyticsConst;

namespace Lanrora.BaseClassLibrary.SessionAnalyticsEvent
{
    public class SaasAnalyticsEventProperties
    {
        private CASEventInfo _casEventInfo;

        /// <summary>
        /// Construction throws for any event code that CASEventInfo does not handle.
        /// </summary>
        public SaasAnalyticsEventProperties(CASEventCode eventCode, string reasonCode = "")
        {
            _casEventInfo = new CASEventInfo(eventCode, reasonCode);
        }

        public string SaasAppName { get; set; }
        public string UserSAMAccountName { get; set; }
        public string TransactionId { get; set; }

        public string SuccessOrFailure { get; set; }
        /// <summary>
        /// ToCASPropertiesDictionary does not read this property; it stamps the current UTC time
        /// instead.
        /// </summary>
        public DateTime Time { get; set; }
        public CASEventCode Code => _casEventInfo.Code;
        public string Type => _casEventInfo.Type;
        public string Message => _casEventInfo.Message;
        public string Resolution => _casEventInfo.Resolution;

        /// <summary>
        /// Unset fields, and texts that CASEventInfo left null, appear as null values under their
        /// keys. The time is taken when this method is called and written in XML UTC form ending in
        /// Z. The code appears as its enum member name.
        /// </summary>
        public Dictionary<string, string> ToCASPropertiesDictionary()
        {
            return new Dictionary<string, string>
            {
                {PROPERTIES_RESOURCE_NAME, SaasAppName},
                {PROPERTIES_USER_SAM_ACCOUNT_NAME, UserSAMAccountName},
                {PROPERTIES_TRANSACTION_ID, TransactionId},
                {SaasAnalyticsConstant.PROPERTIES_SUCCESS_OR_FAILURE, SuccessOrFailure},
                {PROPERTIES_TIME, XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc)},
                {PROPERTIES_TYPE, Type},
                {PROPERTIES_CODE, Code.ToString()},
                {PROPERTIES_MESSAGE, Message},
                {SaasAnalyticsConstant.PROPERTIES_RESOLUTION, Resolution},
            };
        }
    }
}

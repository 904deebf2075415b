/*
 * Maps a CASEventCode to a fixed event type, message and resolution text. The constructor fills
 * all four properties in one switch, and unknown codes throw, so every instance carries a code the
 * switch handles. Some codes set no Message or Resolution, which leaves those values null. Only
 * the app enumeration failure message includes the reason code. CASEventType holds the type
 * strings the switch assigns, plus a URL navigation type.
 */
#region

using System;
#endregion

namespace Lanrora.BaseClassLibrary.SessionAnalyticsEvent
{
    public class CASEventInfo
    {
        /// <summary>
        /// reasonCode defaults to empty, so an enumeration failure with no reason has a message
        /// that ends in "Reason - ".
        /// </summary>
        public CASEventInfo(CASEventCode code, string reasonCode = "")
        {
            SetEventInfo(code, reasonCode);
        }

        public CASEventCode Code { get; private set; }

        public String Type { get; private set; }

        public String Message { get; private set; }

        public String Resolution { get; private set; }

        /// <summary>
        /// Private and called only from the constructor, so Code and the texts are set once and
        /// stay fixed for the object's life.
        /// </summary>
        private void SetEventInfo(CASEventCode eventCode, string reasonCode = "")
        {
            Code = eventCode;
            switch (eventCode)
            {
                case CASEventCode.SaaSApp_Launch_Success:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Saas app launch is successful";
                        Resolution = "No action needed.";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0001:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Failed to send open Saas app callback to Native CWA from WSUI";
                        Resolution = "Contact Obrotro Technical support for further assistance.";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0002:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Failed to login to store";
                        Resolution = "Session launch progress UI popup cancelled by user.";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0003:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Prelaunch request failed";
                        Resolution = "Check if gateway service is running";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0004:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Failed to launch Obrotro Enterprise Browser";
                        Resolution = "Check if Obrotro Enterprise Browser is installed";
                        break;
                    }

                // No Resolution is set for this code or the next one, so it stays null.
                case CASEventCode.SaaSApp_Launch_Error_0005:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Failed to initialize Obrotro Enterprise Browser. IPC/XPC Error";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0006:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Failed to send launch IPC/XPC command to Obrotro Enterprise Browser.";
                        break;
                    }

                case CASEventCode.SaaSApp_Launch_Error_0007:
                    {
                        Type = CASEventType.AppSaasLaunchEventType;
                        Message = "Obrotro Enterprise Browser failed to get policy";
                        Resolution = "Check if gateway service is up.";
                        break;
                    }

                // Only Type and Message are set here, so Resolution stays null.
                case CASEventCode.AppEnumeration_Success:
                    {
                        Type = CASEventType.AppEnumerationEventType;
                        Message = "App enumeration successful";
                        break;
                    }

                // With reasonCode "timeout" the message becomes "App enumeration failed. Reason -
                // timeout".
                case CASEventCode.AppEnumeration_Failed:
                    {
                        Type = CASEventType.AppEnumerationEventType;
                        Message = "App enumeration failed. Reason - " + reasonCode;
                        break;
                    }
                // Both authentication codes set only Type, so Message and Resolution are null.
                case CASEventCode.Authentication_Success:
                    {
                        Type = CASEventType.AppAuthenticationEventType;
                        break;
                    }
                case CASEventCode.Authentication_Failed:
                    {
                        Type = CASEventType.AppAuthenticationEventType;
                        break;
                    }
                // Reached for any value not listed above, including integers cast to CASEventCode,
                // so construction fails with an exception.
                default:
                    throw new Exception("Invalid CAS event code.");
            }
        }
    }

    /// <summary>
    /// The constant strings that SetEventInfo assigns to Type.
    /// </summary>
    public class CASEventType
    {
        public const string AppSaasLaunchEventType = "App.Saas.Launch";
        public const string AppEnumerationEventType = "App.Enumeration";
        public const string AppAuthenticationEventType = "App.Authentication";
        public const string AppSaasUrlNavigationEventType = "App.Saas.Url.Navigation";
    }
}

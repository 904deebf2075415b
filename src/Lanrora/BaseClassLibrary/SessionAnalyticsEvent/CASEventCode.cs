/*
 * Lists the outcomes reported as CAS events: success or a numbered error for a SaaS app launch,
 * then success or failure for app enumeration and authentication. Values count from 0 in
 * declaration order, so inserting a member shifts every later value.
 */
namespace Lanrora.BaseClassLibrary.SessionAnalyticsEvent
{
    /// <summary>
    /// Each code needs its case in CASEventInfo.
    /// </summary>
    public enum CASEventCode
    {
        SaaSApp_Launch_Success,
        SaaSApp_Launch_Error_0001,
        SaaSApp_Launch_Error_0002,
        SaaSApp_Launch_Error_0003,
        SaaSApp_Launch_Error_0004,
        SaaSApp_Launch_Error_0005,
        SaaSApp_Launch_Error_0006,
        SaaSApp_Launch_Error_0007,
        AppEnumeration_Success,
        AppEnumeration_Failed,
        Authentication_Success,
        Authentication_Failed
    }
}

namespace Analytics
{
    /// <summary>
    /// The analytics client. Each call returns 1 when the event was logged and 0 when it was not.
    /// </summary>
    public interface ICtxAnalytics
    {
        int LogEvent(string category, string action, string label, int value);

        /// <summary>
        /// Sends the first propertyCount entries of properties with the event.
        /// </summary>
        int LogEventWithProperties(string category, string action, string label, int value, AnalyticsProperty[] properties, int propertyCount, bool isCustomEvent);
    }
}

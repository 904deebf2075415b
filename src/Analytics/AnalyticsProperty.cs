namespace Analytics
{
    /// <summary>
    /// One name and value sent with an analytics event.
    /// </summary>
    public struct AnalyticsProperty
    {
        public string propertyName;
        public string propertyValue;
    }
}

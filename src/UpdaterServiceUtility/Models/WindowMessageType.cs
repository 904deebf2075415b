namespace UpdaterServiceUtility.Models
{
    /// <summary>
    /// WindowMessageType
    /// </summary>
    public enum WindowMessageType
    {
        /// <summary>
        /// Numbering starts at 1, so RECEIVER_ACTIVEAPPS is 2.
        /// </summary>
        UPDATER_DATATYPE = 1,
        RECEIVER_ACTIVEAPPS,
    }
}

namespace UpdaterServiceUtility.Models
{
    public enum SilentAuStatus
    {
        /// <summary>
        /// Members are numbered implicitly from 0.
        /// </summary>
        CheckForUpdates,
        DownloadInProgress,
        InstallNow
    }
}

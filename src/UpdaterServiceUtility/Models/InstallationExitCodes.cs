namespace UpdaterServiceUtility.Models
{
    public enum InstallationExitCodes
    {
        Success = 0,
        /// <summary>
        /// These are standard Windows Installer exit codes.
        /// </summary>
        RebootRequired = 3010,
        InstallAlreadyRunning = 1618,
        /// <summary>
        /// Failure uses int.MaxValue so it cannot collide with a real installer code.
        /// </summary>
        Failure = int.MaxValue
    }
}

namespace UpdaterServiceUtility.Models;

public enum InstallStatus
{
    /// <summary>
    /// Members are numbered implicitly from 0.
    /// </summary>
    Installed,
    Updated,
    Failed
}

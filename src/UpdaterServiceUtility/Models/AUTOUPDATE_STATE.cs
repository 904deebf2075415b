namespace UpdaterServiceUtility.Models
{
    public enum AUTOUPDATE_STATE
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so order matters.
        /// </summary>
        AUTO_ENABLED,
        MANUAL_ENABLED,
        DISABLED,
        NOT_CONFIGURED
    }
}

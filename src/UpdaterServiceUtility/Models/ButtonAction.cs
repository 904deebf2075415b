namespace UpdaterServiceUtility.Models
{
    public enum ButtonAction
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so order matters.
        /// </summary>
        OpenWorkspace,
        Reboot,
        Ok,
        KnowMore,
        StaySignedIn,
        SignOut
    }
}

namespace UpdaterServiceUtility.Models
{
    /// <summary>
    /// Members are numbered implicitly from 0, so reordering changes the stored or sent values.
    /// </summary>
    public enum AUTOUPADTE_POLICY_OWNER
    {
        GPO,
        SHARED_CONFIG,
        COMMAND_LINE,
        USER,
        STOREFRONT,
        DEFAULT
    }
}

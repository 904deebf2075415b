namespace UpdaterServiceUtility.Models
{
    public enum RegistrySecurity
    {
        /// <summary>
        /// The values are Win32 access masks in decimal. KEY_READ and KEY_EXECUTE are both 131097,
        /// which is 0x20019.
        /// </summary>
        KEY_ALL_ACCESS = 983103,
        KEY_QUERY_VALUE = 1,
        KEY_SET_VALUE = 2,
        KEY_CREATE_SUB_KEY = 4,
        KEY_ENUMERATE_SUB_KEYS = 8,
        KEY_NOTIFY = 16,
        KEY_CREATE_LINK = 32,
        KEY_READ = 131097,
        KEY_WRITE = 131078,
        KEY_EXECUTE = 131097,
        /// <summary>
        /// The WOW64 flags are ORed with an access right to pick the 32-bit or 64-bit registry
        /// view.
        /// </summary>
        KEY_WOW64_32KEY = 512,
        KEY_WOW64_64KEY = 256,
    }
}

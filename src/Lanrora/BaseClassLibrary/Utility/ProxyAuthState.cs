namespace Lanrora.BaseClassLibrary.Utility
{
    public enum ProxyAuthState
    {
        /// <summary>
        /// Unlocked is explicitly 0, so a default value means unlocked.
        /// </summary>
        Unlocked = 0,
        Locked,
        Cancelled
    }
}

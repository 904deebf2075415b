using System;
using System.Runtime.InteropServices;

namespace UpdaterServiceUtility.ProcessLaunch
{
    /// <summary>
    /// The field order matches PROCESS_INFORMATION. Both handles must be closed by whoever receives
    /// them.
    /// </summary>
    public struct ProcessInformation
    {
        public IntPtr hProcess;
        public IntPtr hThread;
        public int dwProcessId;
        public int dwThreadId;
    }

    public struct SID_AND_ATTRIBUTES
    {
        public IntPtr Sid;
        public int Attributes;
    }

    /// <summary>
    /// The field order matches SECURITY_ATTRIBUTES, and length must hold the struct's size.
    /// </summary>
    public struct SecurityAttributes
    {
        public int length;
        public IntPtr securityDescriptor;
        public bool inheritHandle;
    }

    public enum SecurityImpersonationLevel
    {
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }

    public struct TOKEN_USER
    {
        public SID_AND_ATTRIBUTES User;
    }

    public enum TokenType
    {
        /// <summary>
        /// TokenPrimary is 1, which matches TOKEN_TYPE, so 0 is not a valid value.
        /// </summary>
        TokenPrimary = 1,
        TokenImpersonation
    }

    public enum WtsInfoClass
    {
        /// <summary>
        /// Only WTSUserName is defined here, and it keeps its native value of 5.
        /// </summary>
        WTSUserName = 5
    }

    public struct WtsSessionInfo
    {
        public int SessionID;
        /// <summary>
        /// The session name is a narrow ANSI string, which matches the ANSI variant of the session
        /// enumeration.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string pWinStationName;
        public WtsConnectState State;
    }
}

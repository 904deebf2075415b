using System;
using System.Runtime.InteropServices;

namespace Shared
{
    /// <summary>
    /// Members are numbered implicitly. None is 0 and therefore the default.
    /// </summary>
    public enum SignatureVerificationEntity
    {
        None,
        ObrotroSignature,
        MicrosoftSignature,
        ObrotroOrMicrosoftSignature,
    }

    /// <summary>
    /// The field order and types follow the native SIGNATURE_INFO layout. Set cbSize to the
    /// marshalled size before the struct is passed.
    /// </summary>
    internal struct SIGNATURE_INFO
    {
        internal uint cbSize;
        internal SIGNATURE_STATE nSignatureState;
        internal SIGNATURE_INFO_TYPE nSignatureType;
        internal uint dwSignatureInfoAvailability;
        internal uint dwInfoAvailability;
        [MarshalAs(UnmanagedType.LPWStr)] internal string pszDisplayName;
        internal uint cchDisplayName;
        [MarshalAs(UnmanagedType.LPWStr)] internal string pszPublisherName;
        internal uint cchPublisherName;
        [MarshalAs(UnmanagedType.LPWStr)] internal string pszMoreInfoURL;
        internal uint cchMoreInfoURL;
        internal IntPtr prgbHash;
        internal uint cbHash;
        internal int fOSBinary;
    }

    internal enum SIGNATURE_INFO_TYPE
    {
        SIT_UNKNOWN = 0x00,
        SIT_AUTHENTICODE = 0x01,
        SIT_CATALOG = 0x02,
    }

    /// <summary>
    /// These values are fixed by the native enum and must not be renumbered.
    /// </summary>
    internal enum SIGNATURE_STATE
    {
        SIGNATURE_STATE_UNSIGNED_MISSING = 0x00,
        SIGNATURE_STATE_UNSIGNED_UNSUPPORTED = 0x01,
        SIGNATURE_STATE_UNSIGNED_POLICY = 0x02,
        SIGNATURE_STATE_INVALID_CORRUPT = 0x03,
        SIGNATURE_STATE_INVALID_POLICY = 0x04,
        SIGNATURE_STATE_VALID = 0x05,
        SIGNATURE_STATE_TRUSTED = 0x06,
        SIGNATURE_STATE_UNTRUSTED = 0x07,
    }

    /// <summary>
    /// These match the WinTrust union choice constants.
    /// </summary>
    internal enum WinTrustDataChoice : uint
    {
        File = 1u,
        Catalog = 2u,
        Blob = 3u,
        Signer = 4u,
        Certificate = 5u,
    }

    internal enum WinTrustDataRevocationChecks : uint
    {
        None = 0u,
        WholeChain = 1u,
    }

    /// <summary>
    /// A Verify call should be paired with a later Close call to release the state data.
    /// </summary>
    internal enum WinTrustDataStateAction : uint
    {
        Ignore = 0u,
        Verify = 1u,
        Close = 2u,
        AutoCache = 3u,
        AutoCacheFlush = 4u,
    }

    internal enum WinTrustDataUIChoice : uint
    {
        All = 1u,
        None = 2u,
        NoBad = 3u,
        NoGood = 4u,
    }

    internal enum WinTrustDataUIContext : uint
    {
        Execute = 0u,
        Install = 1u,
    }

    /// <summary>
    /// Success is 0, and anything else means the subject is not verified.
    /// </summary>
    internal enum WinVerifyTrustResult : uint
    {
        Success = 0u,
        ProviderUnknown = 0x800B0001u, // trust provider is not recognized on this system
        ActionUnknown = 0x800B0002u, // trust provider does not support the specified action
        SubjectFormUnknown = 0x800B0003u, // trust provider does not support the form specified for the subject
        SubjectNotTrusted = 0x800B0004u, // subject failed the specified verification action
    }
}

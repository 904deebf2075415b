using System;

namespace Lanrora.BaseClassLibrary.Win32;

/// <summary>
/// Message rx/tx identifiers
/// </summary>
[Flags]
public enum MessageId
{
    /// <summary>
    /// Despite [Flags], these are window message numbers, not bits, and must not be ORed.
    /// </summary>
    CopyData = 0x4A,
    GetIcon = 0x7F,
}

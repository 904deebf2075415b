/*
 * Lets registry access be substituted. IRegistry gives the roots, and IRegistryKey carries
 * RegistryKey-style members plus SetOrDeleteValue and HasSubKey. Keys are IDisposable, so each key
 * that is opened or created should be disposed or closed by whoever received it.
 */
using System;
using Microsoft.Win32;

namespace Lanrora.BaseClassLibrary.Registry
{
    /// <summary>
    /// The registry's roots; the 32 variants open the 32-bit view.
    /// </summary>
    public interface IRegistry
    {
        IRegistryKey CurrentUser { get; }
        IRegistryKey CurrentUser32 { get; }
        IRegistryKey LocalMachine { get; }
        IRegistryKey LocalMachine32 { get; }
        IRegistryKey ClassesRoot { get; }
    }

    public interface IRegistryKey : IDisposable
    {
        IRegistryKey CreateSubKey(string subkey);
        IRegistryKey OpenSubKey(string name);
        /// <summary>
        /// The writeable flag follows RegistryKey.OpenSubKey, where true is needed before calling
        /// SetValue or DeleteValue on the returned key.
        /// </summary>
        IRegistryKey OpenSubKey(string name, bool writeable);
        void SetValue(string name, object value);
        void SetValue(string name, object value, RegistryValueKind valueKind);
        void SetOrDeleteValue(string name, object value);
        object GetValue(string name);
        object GetValue(string name, object defaultValue);
        object GetValue(string name, object defaultValue, RegistryValueOptions options);
        RegistryValueKind GetValueKind(string name);
        void DeleteValue(string name);
        void DeleteValue(string name, bool throwOnMissingValue);
        string[] GetSubKeyNames();
        bool HasSubKey(string name);
        void Close();
        void DeleteSubKeyTree(string name);
        int ValueCount { get; }
        int SubKeyCount { get; }
        void DeleteSubKey(string p);
        void DeleteSubKey(string p, bool throwOnMissingSubKey);
        string[] GetValueNames();
        string Name { get; }
    }
}

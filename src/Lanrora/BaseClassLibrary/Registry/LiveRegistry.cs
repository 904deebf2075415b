/*
 * Implements IRegistry and IRegistryKey over the Windows registry through Microsoft.Win32.
 * LiveRegistry opens each root hive on first access, including 32-bit views of HKCU and HKLM, and
 * caches the wrapper per instance. LiveRegistryKey forwards each operation to its wrapped
 * RegistryKey and wraps returned subkeys so callers stay behind the interface. Opening a subkey
 * that does not exist yields null, not a wrapper, so callers must check the result before using
 * it.
 */
using System;
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace Lanrora.BaseClassLibrary.Registry
{
    [SupportedOSPlatform("windows")]
    public class LiveRegistry : IRegistry
    {
        /// <summary>
        /// Each field starts null and is filled on the first access to its property; after that the
        /// same wrapper is returned.
        /// </summary>
        LiveRegistryKey _CurrentUser;
        LiveRegistryKey _CurrentUser32;
        LiveRegistryKey _LocalMachine;
        LiveRegistryKey _LocalMachine32;
        LiveRegistryKey _ClassesRoot;

        public IRegistryKey CurrentUser { get { if (_CurrentUser == null) _CurrentUser = new LiveRegistryKey(Microsoft.Win32.Registry.CurrentUser); return _CurrentUser; } }
        /// <summary>
        /// RegistryView.Registry32 opens the 32-bit view, which on a 64-bit system reaches the
        /// WOW6432Node part of the hive.
        /// </summary>
        public IRegistryKey CurrentUser32 { get { if (_CurrentUser32 == null) _CurrentUser32 = new LiveRegistryKey(RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32)); return _CurrentUser32; } }
        public IRegistryKey LocalMachine { get { if (_LocalMachine == null) _LocalMachine = new LiveRegistryKey(Microsoft.Win32.Registry.LocalMachine); return _LocalMachine; } }
        public IRegistryKey LocalMachine32 { get { if (_LocalMachine32 == null) _LocalMachine32 = new LiveRegistryKey(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)); return _LocalMachine32; } }
        public IRegistryKey ClassesRoot { get { if (_ClassesRoot == null) _ClassesRoot = new LiveRegistryKey(Microsoft.Win32.Registry.ClassesRoot); return _ClassesRoot; } }

        /// <summary>
        /// Shared instance; its hive wrappers are created lazily on first use, like those of any
        /// other instance.
        /// </summary>
        public static IRegistry Static = new LiveRegistry();
    }

    public class LiveRegistryKey : IRegistryKey
    {
        private readonly RegistryKey internalKey;

        /// <summary>
        /// The constructor is internal, so code outside the assembly gets wrappers only from Wrap
        /// or from LiveRegistry's hive properties.
        /// </summary>
        internal LiveRegistryKey(RegistryKey internalKey)
        {
            this.internalKey = internalKey;
        }

        public IRegistryKey CreateSubKey(string subkey)
        {
            return Wrap(internalKey.CreateSubKey(subkey));
        }

        public IRegistryKey OpenSubKey(string name)
        {
            // The one-argument overload opens the key read-only. A missing key comes back as null,
            // and Wrap passes that null through.
            return Wrap(internalKey.OpenSubKey(name));
        }

        public IRegistryKey OpenSubKey(string name, bool writeable)
        {
            return Wrap(internalKey.OpenSubKey(name, writeable));
        }

        public void SetValue(string name, object value)
        {
            internalKey.SetValue(name, value);
        }

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            internalKey.SetValue(name, value, valueKind);
        }

        /// <summary>
        /// A null value removes the entry instead of writing it, and a missing entry is not an
        /// error. Any other value is stored with the kind that SetValue infers.
        /// </summary>
        public void SetOrDeleteValue(string name, object value)
        {
            if (value == null)
            {
                DeleteValue(name, false);
            }
            else
                SetValue(name, value);
        }

        public object GetValue(string name)
        {
            return (internalKey.GetValue(name));
        }

        public object GetValue(string name, object defaultValue)
        {
            return (internalKey.GetValue(name, defaultValue));
        }

        public RegistryValueKind GetValueKind(string name)
        {
            return (internalKey.GetValueKind(name));
        }

        public void DeleteValue(string name)
        {
            internalKey.DeleteValue(name);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            internalKey.DeleteValue(name, throwOnMissingValue);
        }

        public string[] GetSubKeyNames()
        {
            return internalKey.GetSubKeyNames();
        }

        /// <summary>
        /// Opens the key read-only and disposes the handle at once, so the check leaves no key
        /// open.
        /// </summary>
        public bool HasSubKey(string name)
        {
            using (RegistryKey key = internalKey.OpenSubKey(name, false)) {
                return key != null;
            }
        }

        /// <summary>
        /// Explicit implementation, so Dispose is reachable only through IDisposable, for example a
        /// using block over the interface.
        /// </summary>
        void IDisposable.Dispose()
        {
            ((IDisposable)internalKey).Dispose();
        }

        public void Close()
        {
            internalKey.Close();
        }

        public Object GetValue(string name, object defaultValue, RegistryValueOptions options)
        {
            return internalKey.GetValue(name, defaultValue, options);
        }

        /// <summary>
        /// Deletes the named key together with every subkey and value beneath it.
        /// </summary>
        public void DeleteSubKeyTree(string name)
        {
            try
            {
                internalKey.DeleteSubKeyTree(name);
            }
            catch (Exception)
            {
                // Ignore, as there are times when we try to delete the subkey when there is none, and that's okay
            }
        }

        public int ValueCount
        {
            get
            {
                return internalKey.ValueCount;
            }
        }

        public int SubKeyCount
        {
            get
            {
                return internalKey.SubKeyCount;
            }
        }

        /// <summary>
        /// Passes false, so deleting an absent subkey does nothing. The call still throws if the
        /// subkey has child keys of its own.
        /// </summary>
        public void DeleteSubKey(string p)
        {
            internalKey.DeleteSubKey(p, false);
        }

        public void DeleteSubKey(string p, bool throwOnMissingSubKey)
        {
            internalKey.DeleteSubKey(p, throwOnMissingSubKey);
        }

        public String[] GetValueNames()
        {
            // Returns an empty array when no key is wrapped, whereas the other members forward to
            // the key directly.
            if (internalKey == null)
                return new String[0];
            else
                return internalKey.GetValueNames();
        }

        /// <summary>
        /// Maps null to null, so an absent key stays absent and never becomes a wrapper over
        /// nothing.
        /// </summary>
        public static LiveRegistryKey Wrap(RegistryKey key)
        {
            return key == null
                       ? null
                       : new LiveRegistryKey(key);
        }

        /// <summary>
        /// The full key path, which begins with the hive name, such as HKEY_CURRENT_USER.
        /// </summary>
        public String Name
        {
            get
            {
                return internalKey.Name;
            }
        }
    }
}

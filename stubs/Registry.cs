// Stand-in for Microsoft.Win32.Registry and RegistryKey, compiled only when not building on Windows.
// It keeps one registry in memory for the whole process; the framework's registry enums are used
// here off Windows, hence CA1416 is off.
#pragma warning disable CA1416
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.Win32
{
    public static class Registry
    {
        public static readonly RegistryKey CurrentUser = RegistryKey.CreateRoot("HKEY_CURRENT_USER");
        public static readonly RegistryKey LocalMachine = RegistryKey.CreateRoot("HKEY_LOCAL_MACHINE");
        public static readonly RegistryKey ClassesRoot = RegistryKey.CreateRoot("HKEY_CLASSES_ROOT");

        /// <summary>
        /// Returns null when the key is missing and defaultValue when the value is missing.
        /// </summary>
        public static object GetValue(string keyName, string valueName, object defaultValue)
        {
            using (RegistryKey key = FindRoot(keyName, out string subKey).OpenSubKey(subKey))
            {
                return key == null ? null : key.GetValue(valueName, defaultValue);
            }
        }

        /// <summary>
        /// Creates the key and any missing keys above it, then sets the value.
        /// </summary>
        public static void SetValue(string keyName, string valueName, object value)
        {
            using (RegistryKey key = FindRoot(keyName, out string subKey).CreateSubKey(subKey))
            {
                key.SetValue(valueName, value);
            }
        }

        private static RegistryKey FindRoot(string keyName, out string subKey)
        {
            ArgumentNullException.ThrowIfNull(keyName);
            int slash = keyName.IndexOf('\\');
            string root = slash < 0 ? keyName : keyName.Substring(0, slash);
            subKey = slash < 0 ? string.Empty : keyName.Substring(slash + 1);
            return new[] { CurrentUser, LocalMachine, ClassesRoot }
                .FirstOrDefault(key => string.Equals(key.Name, root, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("Registry key name must start with a valid base key name.", nameof(keyName));
        }
    }

    /// <summary>
    /// A handle to one key of the in-memory registry. Every view of a hive gives the same tree, and
    /// root keys stay open after Close.
    /// </summary>
    public class RegistryKey : IDisposable
    {
        private static readonly object Sync = new object();
        private readonly bool isRoot;
        private Node node;

        private RegistryKey(Node node, string name, bool isRoot)
        {
            this.node = node;
            this.isRoot = isRoot;
            Name = name;
        }

        public string Name { get; }
        public int ValueCount => Locked(n => n.Values.Count);
        public int SubKeyCount => Locked(n => n.Children.Count);

        internal static RegistryKey CreateRoot(string name) => new RegistryKey(new Node(), name, true);

        /// <summary>
        /// The view argument is ignored here, so Registry32 and Registry64 give the same keys,
        /// unlike on 64-bit Windows, where they can differ; hives other than these three throw
        /// ArgumentException, where the framework also opens hives such as Users and CurrentConfig.
        /// </summary>
        public static RegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view) => hKey switch
        {
            RegistryHive.CurrentUser => Registry.CurrentUser,
            RegistryHive.LocalMachine => Registry.LocalMachine,
            RegistryHive.ClassesRoot => Registry.ClassesRoot,
            _ => throw new ArgumentException("Registry hive is not available.", nameof(hKey))
        };

        /// <summary>
        /// A key opened here still accepts SetValue, CreateSubKey and deletes in this stub, because
        /// writable is never checked; the framework throws UnauthorizedAccessException for those
        /// calls on a key opened without write access.
        /// </summary>
        public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

        /// <summary>
        /// Returns null when the key is missing.
        /// </summary>
        public RegistryKey OpenSubKey(string name, bool writable)
        {
            string[] parts = Split(name);
            Node target = Locked(n => Walk(n, parts, parts.Length));
            return target == null ? null : new RegistryKey(target, Join(parts), false);
        }

        public RegistryKey CreateSubKey(string subkey)
        {
            string[] parts = Split(subkey);
            Node target = Locked(n =>
            {
                foreach (string part in parts)
                {
                    if (!n.Children.TryGetValue(part, out Node child))
                    {
                        n.Children.Add(part, child = new Node());
                    }
                    n = child;
                }
                return n;
            });
            return new RegistryKey(target, Join(parts), false);
        }

        public object GetValue(string name) => GetValue(name, null, RegistryValueOptions.None);

        public object GetValue(string name, object defaultValue) => GetValue(name, defaultValue, RegistryValueOptions.None);

        /// <summary>
        /// Expands environment variables in ExpandString values unless told not to.
        /// </summary>
        public object GetValue(string name, object defaultValue, RegistryValueOptions options)
        {
            Entry entry = Find(name);
            if (entry == null)
            {
                return defaultValue;
            }
            if (entry.Kind == RegistryValueKind.ExpandString && (options & RegistryValueOptions.DoNotExpandEnvironmentNames) == 0)
            {
                return Environment.ExpandEnvironmentVariables((string)entry.Value);
            }
            return entry.Value is Array array ? array.Clone() : entry.Value;
        }

        /// <summary>
        /// Stores int as DWord, byte[] as Binary, string[] as MultiString and
        /// anything else as String.
        /// </summary>
        public void SetValue(string name, object value) => SetValue(name, value, RegistryValueKind.Unknown);

        public void SetValue(string name, object value, RegistryValueKind valueKind)
        {
            ArgumentNullException.ThrowIfNull(value);
            if (valueKind == RegistryValueKind.Unknown)
            {
                // Any array other than byte[] or string[] is stored here as its ToString text with
                // kind String, unlike the framework, which throws ArgumentException for such
                // arrays when no kind is given.
                valueKind = value is int ? RegistryValueKind.DWord
                    : value is byte[] ? RegistryValueKind.Binary
                    : value is string[] ? RegistryValueKind.MultiString
                    : RegistryValueKind.String;
            }
            object stored;
            try
            {
                stored = valueKind switch
                {
                    RegistryValueKind.String or RegistryValueKind.ExpandString => value.ToString(),
                    RegistryValueKind.DWord => Convert.ToInt32(value, CultureInfo.InvariantCulture),
                    RegistryValueKind.QWord => Convert.ToInt64(value, CultureInfo.InvariantCulture),
                    RegistryValueKind.MultiString => ((string[])value).Clone(),
                    RegistryValueKind.Binary or RegistryValueKind.None => ((byte[])value).Clone(),
                    _ => throw new ArgumentException("Unknown registry value kind.", nameof(valueKind))
                };
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new ArgumentException("The value does not match the registry value kind " + valueKind + ".", nameof(value), e);
            }
            Locked(n => n.Values[name ?? string.Empty] = new Entry(stored, valueKind));
        }

        public RegistryValueKind GetValueKind(string name) =>
            Find(name)?.Kind ?? throw new IOException("The specified registry value does not exist.");

        public void DeleteValue(string name) => DeleteValue(name, true);

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            if (!Locked(n => n.Values.Remove(name ?? string.Empty)) && throwOnMissingValue)
            {
                throw new ArgumentException("No value exists with that name.", nameof(name));
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the key has sub-keys.
        /// </summary>
        public void DeleteSubKey(string subkey, bool throwOnMissingSubKey) => Delete(subkey, throwOnMissingSubKey, false);

        public void DeleteSubKeyTree(string subkey) => Delete(subkey, true, true);

        public string[] GetSubKeyNames() => Locked(n => n.Children.Keys.ToArray());

        public string[] GetValueNames() => Locked(n => n.Values.Keys.ToArray());

        public void Close()
        {
            lock (Sync)
            {
                node = isRoot ? node : null;
            }
        }

        public void Dispose() => Close();

        private void Delete(string subkey, bool throwOnMissing, bool tree)
        {
            string[] parts = Split(subkey);
            lock (Sync)
            {
                Node parent = Walk(Open(), parts, parts.Length - 1);
                Node target = null;
                if (parent == null || parts.Length == 0 || !parent.Children.TryGetValue(parts[^1], out target))
                {
                    if (throwOnMissing)
                    {
                        throw new ArgumentException("The specified subkey does not exist.", nameof(subkey));
                    }
                    return;
                }
                if (!tree && target.Children.Count > 0)
                {
                    throw new InvalidOperationException("Registry key has subkeys and recursive removes are not supported by this method.");
                }
                parent.Children.Remove(parts[^1]);
            }
        }

        private T Locked<T>(Func<Node, T> action)
        {
            lock (Sync)
            {
                return action(Open());
            }
        }

        private Entry Find(string name) => Locked(n => n.Values.TryGetValue(name ?? string.Empty, out Entry e) ? e : null);

        private Node Open() => node ?? throw new ObjectDisposedException(Name, "Cannot access a closed registry key.");

        private string Join(string[] parts) => parts.Length == 0 ? Name : Name + "\\" + string.Join("\\", parts);

        private static string[] Split(string path)
        {
            ArgumentNullException.ThrowIfNull(path);
            return path.Split('\\', StringSplitOptions.RemoveEmptyEntries);
        }

        private static Node Walk(Node current, string[] parts, int count)
        {
            for (int i = 0; i < count && current != null; i++)
            {
                current.Children.TryGetValue(parts[i], out current);
            }
            return current;
        }

        private sealed record Entry(object Value, RegistryValueKind Kind);

        private sealed class Node
        {
            public readonly Dictionary<string, Entry> Values = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<string, Node> Children = new Dictionary<string, Node>(StringComparer.OrdinalIgnoreCase);
        }
    }
}

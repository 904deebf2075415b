/*
 * Tests the registry wrapper against the live Windows registry. It uses a fresh per-test key under
 * the current user and, for the device-model test, the system-information key under the local
 * machine. Dispose deletes both after every test, so each test starts with its own empty subtree
 * and no model key. The local-machine writes normally need administrative rights.
 */
using System;
using Lanrora.BaseClassLibrary.DeviceProperties;
using Lanrora.BaseClassLibrary.Registry;
using Microsoft.Win32;
using Xunit;

namespace Lanrora.Tests
{
    public sealed class RegistryTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix keeps keys from separate runs apart.
        /// </summary>
        private readonly string path = @"Software\LanroraTests\" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            LiveRegistry.Static.CurrentUser.DeleteSubKeyTree(path);
            LiveRegistry.Static.LocalMachine.DeleteSubKeyTree(DeviceHelper.ModelRegistryLocation1);
        }

        [Fact]
        public void KeysAndValuesRoundTripThroughLiveRegistry()
        {
            using (IRegistryKey key = LiveRegistry.Static.CurrentUser.CreateSubKey(path))
            {
                key.SetValue("Name", "store");
                key.SetValue("Count", 3);
                // SetOrDeleteValue writes a non-null value and deletes the value on null. Deleting
                // a value that never existed is silent.
                key.SetOrDeleteValue("Gone", "x");
                key.SetOrDeleteValue("Gone", null);
                key.SetOrDeleteValue("Never", null);
                // Nested creation makes both Child and its Leaf. The returned keys are closed at
                // once because only the structure is checked.
                key.CreateSubKey(@"Child\Leaf").Close();
                key.CreateSubKey("Other").Close();

                Assert.Equal("store", key.GetValue("Name"));
                // An int is stored as a DWord and read back as an int.
                Assert.Equal(3, key.GetValue("Count"));
                Assert.Equal("fallback", key.GetValue("Gone", "fallback"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Count"));
                // The registry's name order is not asserted, so names are sorted ordinally first.
                // The deleted Gone and the never-set Never are absent.
                Assert.Equal(new[] { "Count", "Name" }, Sorted(key.GetValueNames()));
                Assert.Equal(2, key.ValueCount);
                // Only direct children are listed, while HasSubKey accepts a nested path.
                Assert.Equal(new[] { "Child", "Other" }, Sorted(key.GetSubKeyNames()));
                Assert.True(key.HasSubKey(@"Child\Leaf"));

                key.DeleteSubKey("Other");
                // Deleting a missing subkey is silent, but a subkey with children is refused with
                // InvalidOperationException. DeleteSubKeyTree removes it with its descendants and
                // also ignores a missing name.
                key.DeleteSubKey("Missing");
                Assert.Throws<InvalidOperationException>(() => key.DeleteSubKey("Child"));
                key.DeleteSubKeyTree("Child");
                key.DeleteSubKeyTree("Missing");

                Assert.Equal(0, key.SubKeyCount);
                Assert.False(key.HasSubKey("Child"));
            }
            // Values persist after the key is closed and reopened. Opening a key that does not
            // exist yields null.
            using (IRegistryKey reopened = LiveRegistry.Static.CurrentUser.OpenSubKey(path))
            {
                Assert.Equal("store", reopened.GetValue("Name"));
            }
            Assert.Null(LiveRegistry.Static.CurrentUser.OpenSubKey(path + @"\Missing"));
        }

        private static string[] Sorted(string[] names)
        {
            // The array is sorted in place and the same array is returned, so the call fits inside
            // a single assertion.
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public void DeviceModelComesFromSystemInformationAndNameIsUrlEncoded()
        {
            LiveRegistry.Static.LocalMachine.DeleteSubKeyTree(DeviceHelper.ModelRegistryLocation1);
            // With the key gone, the model falls back to the literal NotSet.
            Assert.Equal("NotSet", DeviceHelper.GetModel());

            using (IRegistryKey key = LiveRegistry.Static.LocalMachine.CreateSubKey(DeviceHelper.ModelRegistryLocation1))
            {
                key.SetValue(DeviceHelper.SystemProductName, "Model 7 & Co");
            }
            // The model comes back exactly as stored, with spaces and ampersand intact, while the
            // device name is URL-encoded.
            Assert.Equal("Model 7 & Co", DeviceHelper.GetModel());

            Assert.Equal(System.Net.WebUtility.UrlEncode(Environment.MachineName), DeviceHelper.GetURLEncodedDeviceName());
        }
    }
}

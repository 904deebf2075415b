/*
 * Reads machine facts: the product model from a registry value under HKLM, the ratio of physical
 * to logical screen height from GDI device capabilities, and the machine name in URL-encoded form.
 */
using System;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using Lanrora.Logger;
using Microsoft.Win32;

namespace Lanrora.BaseClassLibrary.DeviceProperties
{
    public class DeviceHelper
    {
        public const string ModelRegistryLocation1 = @"SYSTEM\CurrentControlSet\Control\SystemInformation";
        public const string SystemProductName = "SystemProductName";
        /// <summary>
        /// GDI index for the logical vertical resolution, the height after display scaling.
        /// </summary>
        private const int VERTRES = 10;
        /// <summary>
        /// GDI index for the physical vertical resolution of the desktop.
        /// </summary>
        private const int DESKTOPVERTRES = 117;

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static string GetModel()
        {
            // Kept only when the key cannot be opened; if the key opens but lacks the value,
            // GetValue returns null and the model is null.
            string model = "NotSet";

            using (RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ModelRegistryLocation1))
            {
                if (regKey != null)
                {
                    model = (string)regKey.GetValue(SystemProductName);
                }
                else
                {
                    using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ModelRegistryLocation1))
                    {
                        if (registryKey != null)
                        {
                            model = (string)registryKey.GetValue(SystemProductName);
                        }
                    }
                }
            }
            return model;
        }


        public static double GetScreenScalingFactor()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                // GetHdc locks the Graphics, so the handle is released before the Graphics is
                // disposed.
                IntPtr hdc = graphics.GetHdc();
                int logicalHeight = GetDeviceCaps(hdc, VERTRES);
                int physicalHeight = GetDeviceCaps(hdc, DESKTOPVERTRES);
                graphics.ReleaseHdc(hdc);
                // For example a physical height of 2160 over a logical 1440 gives 1.5; the
                // division is in double, so a zero logical height gives infinity or NaN instead of
                // throwing.
                return (double)physicalHeight / logicalHeight;
            }
        }

        public static string GetURLEncodedDeviceName()
        {
            try
            {
                string deviceName = Environment.MachineName;
                // WebUtility.UrlEncode turns reserved characters into escapes and a space into a
                // plus sign.
                deviceName = WebUtility.UrlEncode(deviceName);
                Tracer.BaseClassLibrary.Trace("URL Encoded HostName = {0}", deviceName);
                return deviceName;
            }
            catch (Exception e)
            {
                Tracer.Web.Error("Error occurred inside GetURLEncodedDeviceName " + e.ToString());
                // Any failure yields this fixed fallback name rather than an exception.
                return "defaultName";
            }
        }
    }
}

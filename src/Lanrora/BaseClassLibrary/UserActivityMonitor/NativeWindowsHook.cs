/*
 * Implements INativeWindowsHook by forwarding to the user32 hook calls and the kernel32 thread id.
 * InputHook sets a hook through SetWindowsHookExWrapper, passes each message on through
 * CallNextHookExWrapper, and removes the hook through UnhookWindowsHookExWrapper. A thread hook is
 * scoped by the id that GetCurrentThreadIdWrapper returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    /// <summary>
    /// INativeWindowsHook over the user32 hook calls.
    /// </summary>
    public class NativeWindowsHook : INativeWindowsHook
    {
        /// <summary>
        /// SetLastError lets a caller read the failure through Marshal.GetLastWin32Error when the
        /// returned handle is zero. The caller must keep lpfn referenced for as long as the hook is
        /// set.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW", ExactSpelling = true, SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);

        [DllImport("user32.dll", ExactSpelling = true)]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        public IntPtr CallNextHookExWrapper(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam)
        {
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Returns 1 when the hook was removed, 0 when it was not.
        /// </summary>
        public IntPtr UnhookWindowsHookExWrapper(IntPtr hHook)
        {
            // Turns the marshalled bool into the IntPtr that the interface returns.
            return UnhookWindowsHookEx(hHook) ? new IntPtr(1) : IntPtr.Zero;
        }

        public IntPtr SetWindowsHookExWrapper(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId)
        {
            return SetWindowsHookEx(idHook, lpfn, hmod, dwThreadId);
        }

        public uint GetCurrentThreadIdWrapper()
        {
            // This is Windows' own thread id, which differs from the managed thread id and is the
            // one SetWindowsHookEx expects as its thread argument.
            return NativeWindowsHookHelper.GetCurrentThreadId();
        }
    }

    /// <summary>
    /// Thread id as Windows knows it, for thread-scoped hooks.
    /// </summary>
    public static class NativeWindowsHookHelper
    {
        [DllImport("kernel32.dll", ExactSpelling = true)]
        public static extern uint GetCurrentThreadId();
    }
}

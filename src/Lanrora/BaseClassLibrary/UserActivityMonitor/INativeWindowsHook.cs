using System;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    /// <summary>
    /// The signature must match the Win32 hook procedure. Callers should keep the delegate alive
    /// for as long as the hook is set, or the GC may collect it.
    /// </summary>
    public delegate IntPtr HookDelegate(int Code, IntPtr wParam, IntPtr lParam);

    public interface INativeWindowsHook
    {
        /// <summary>
        /// Hook procedures should pass events on through this call so that other hooks in the chain
        /// still receive them.
        /// </summary>
        IntPtr CallNextHookExWrapper(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam);
        IntPtr UnhookWindowsHookExWrapper(IntPtr hHook);
        IntPtr SetWindowsHookExWrapper(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId);
        uint GetCurrentThreadIdWrapper();
    }
}

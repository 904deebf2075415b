using System;

namespace Lanrora.BaseClassLibrary.Win32
{
    public interface INativeMethodsWrapper
    {
        /// <summary>
        /// The same string registered in two processes yields the same message id, which lets them
        /// talk through PostMessage.
        /// </summary>
        UInt32 RegisterWindowMessage(string message);
        IntPtr FindWindow(string sClassName, string sAppName);
        bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
    }

    internal delegate bool EnumWindowsCallback(IntPtr hwnd, int lParam);
}

using System;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    /// <summary>
    /// Thread hook that raises Activity for each input it sees and passes every input on.
    /// </summary>
    public abstract class InputHook : IDisposable
    {
        private readonly INativeWindowsHook hook;
        /// <summary>
        /// Held so the delegate Windows calls is not collected while the hook is set.
        /// </summary>
        private readonly HookDelegate hookProc;
        private readonly IntPtr hookHandle;
        private bool disposed;

        public event EventHandler Activity;

        protected InputHook(int hookId, int threadId, INativeWindowsHook hook)
        {
            this.hook = hook;
            hookProc = OnHook;
            hookHandle = hook.SetWindowsHookExWrapper(hookId, hookProc, IntPtr.Zero, threadId);
        }

        private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code means the input must be passed on untouched.
            if (code >= 0)
            {
                Activity?.Invoke(this, EventArgs.Empty);
            }
            return hook.CallNextHookExWrapper(hookHandle, code, wParam, lParam);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                hook.UnhookWindowsHookExWrapper(hookHandle);
            }
        }
    }

    /// <summary>
    /// Keyboard hook (WH_KEYBOARD) on one thread.
    /// </summary>
    public class KeyboardInput : InputHook
    {
        private const int WH_KEYBOARD = 2;

        public KeyboardInput(int threadId, INativeWindowsHook hook) : base(WH_KEYBOARD, threadId, hook)
        {
        }
    }

    /// <summary>
    /// Mouse hook (WH_MOUSE) on one thread.
    /// </summary>
    public class MouseInput : InputHook
    {
        private const int WH_MOUSE = 7;

        public MouseInput(int threadId, INativeWindowsHook hook) : base(WH_MOUSE, threadId, hook)
        {
        }
    }
}

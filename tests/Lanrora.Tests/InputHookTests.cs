/*
 * Tests the keyboard and mouse activity hooks with a fake standing in for the native Windows hook
 * calls. The fake records each set, next and unhook call as text and keeps the callback passed to
 * set. A test can then invoke that callback the way Windows would and compare the recorded call
 * sequence.
 */
using System;
using System.Collections.Generic;
using Lanrora.BaseClassLibrary.UserActivityMonitor;
using Xunit;

namespace Lanrora.Tests
{
    public class InputHookTests
    {
        /// <summary>
        /// The fake returns 77 as the hook handle and 5 from the next-hook call. The tests can
        /// therefore see that the handle is passed back unchanged and that the next hook's result
        /// is returned to the caller.
        /// </summary>
        private sealed class FakeHook : INativeWindowsHook
        {
            public readonly List<string> Calls = new List<string>();
            public HookDelegate Procedure;

            public IntPtr SetWindowsHookExWrapper(int idHook, HookDelegate lpfn, IntPtr hmod, int dwThreadId)
            {
                Calls.Add($"set {idHook} {dwThreadId}");
                Procedure = lpfn;
                return new IntPtr(77);
            }

            public IntPtr CallNextHookExWrapper(IntPtr hHook, int nCode, IntPtr wParam, IntPtr lParam)
            {
                Calls.Add($"next {hHook} {nCode} {wParam}");
                return new IntPtr(5);
            }

            public IntPtr UnhookWindowsHookExWrapper(IntPtr hHook)
            {
                Calls.Add($"unhook {hHook}");
                return new IntPtr(1);
            }

            public uint GetCurrentThreadIdWrapper()
            {
                return 0;
            }
        }

        [Fact]
        public void KeyboardInputRaisesActivityPassesInputOnAndUnhooksOnce()
        {
            var hook = new FakeHook();
            int activity = 0;
            // The first constructor argument appears as the thread id in the set call, and the
            // hook id recorded for the keyboard is 2.
            var keyboard = new KeyboardInput(12, hook);
            keyboard.Activity += (sender, e) => activity++;

            // A code of 0 counts as activity, and the procedure returns whatever the next hook
            // returned.
            Assert.Equal(new IntPtr(5), hook.Procedure(0, new IntPtr(65), IntPtr.Zero));
            // A negative code raises no activity but is still forwarded down the chain.
            hook.Procedure(-1, new IntPtr(66), IntPtr.Zero);
            // Disposing twice unhooks only once, as the single unhook entry shows.
            keyboard.Dispose();
            keyboard.Dispose();

            Assert.Equal(1, activity);
            Assert.Equal(new[] { "set 2 12", "next 77 0 65", "next 77 -1 66", "unhook 77" }, hook.Calls);
        }

        [Fact]
        public void MouseInputHooksTheMouse()
        {
            var hook = new FakeHook();
            int activity = 0;
            // The mouse hook is set with hook id 7 and thread id 3, and it unhooks when the using
            // block ends.
            using (var mouse = new MouseInput(3, hook))
            {
                mouse.Activity += (sender, e) => activity++;
                hook.Procedure(0, new IntPtr(512), IntPtr.Zero);
            }

            Assert.Equal(1, activity);
            Assert.Equal("set 7 3", hook.Calls[0]);
            Assert.Equal("unhook 77", hook.Calls[^1]);
        }
    }
}

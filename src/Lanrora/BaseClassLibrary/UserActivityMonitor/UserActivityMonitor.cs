/*
 * Watches keyboard and mouse input through native hooks on the thread that calls Start, and
 * reports activity at most once per timer tick. Hook handlers only set a static flag; a
 * System.Timers.Timer polls that flag every 5 seconds, clears it and invokes the supplied handler.
 * When constructed with enabled false, Start and Stop do nothing and the timer never runs.
 */
using System;
using System.Timers;
using Lanrora.Logger;

namespace Lanrora.BaseClassLibrary.UserActivityMonitor
{
    public class UserActivityMonitor
    {
        /// <summary>
        /// Poll period in milliseconds. A burst of input spread over one 5-second window yields one
        /// callback.
        /// </summary>
        private const int Interval = 5000;
        private KeyboardInput keyboard;
        private MouseInput mouse;
        /// <summary>
        /// Static, so one flag is shared by every instance. Input seen by any monitor's hooks is
        /// reported by whichever timer ticks first.
        /// </summary>
        private static bool userActivityDetected;
        /// <summary>
        /// Elapsed fires on a thread-pool thread, so onActivity runs there, not on the hooked
        /// thread.
        /// </summary>
        private Timer activityMonitorTimer;
        private int processThreadId;
        private readonly EventHandler onActivity;
        private readonly bool inactivityTimeoutSupport;

        public UserActivityMonitor(EventHandler eventHandler, bool enabled)
        {
            onActivity = eventHandler;
            inactivityTimeoutSupport = enabled;

            activityMonitorTimer = new Timer(Interval);
            activityMonitorTimer.Elapsed += OnActivityMonitorTimerElapsedHandler;
        }

        public void Start()
        {
            if (inactivityTimeoutSupport)
            {
                // Both hooks are bound to this id, the thread that calls Start.
                processThreadId = (int)NativeWindowsHookHelper.GetCurrentThreadId();

                keyboard = new KeyboardInput(processThreadId, new NativeWindowsHook());
                keyboard.Activity += (sender, e) => { userActivityDetected = true; };

                mouse = new MouseInput(processThreadId, new NativeWindowsHook());
                mouse.Activity += (sender, e) => { userActivityDetected = true; };

                //Start the timer
                activityMonitorTimer.Enabled = true;
            }
        }

        private void OnActivityMonitorTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            if (userActivityDetected)
            {
                // Cleared before the handler runs, so input arriving while the handler executes is
                // reported on the next tick.
                userActivityDetected = false;
                onActivity?.Invoke(this, e);
            }
        }

        public void Stop()
        {
            if (inactivityTimeoutSupport)
            {
                // Returns early when the timer never started; Start enables it again.
                if (!activityMonitorTimer.Enabled)
                {
                    return;
                }

                activityMonitorTimer.Enabled = false;
                keyboard?.Dispose();
                mouse?.Dispose();
            }
        }
    }
}

/*
 * Tracks one wait for a connection lease resolution. A System.Timers.Timer raises a Timeout state
 * after the given span. Callers report InProgress, which counts retries, or a final state, which
 * stops the timer, through RaiseEvent, which forwards every state to OnCLResolutionEvent. A static
 * map, locked on itself, keys each handler by a uint id and pairs it with a CL session id that
 * starts at 0.
 */
using Lanrora.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;

namespace Lanrora.BaseClassLibrary.ConnectionLease
{
    public class ProgressUIHandler
    {
        /// <summary>
        /// Incremented once per InProgress event; GetCLResolutionTryCount returns it.
        /// </summary>
        private uint retryCount;
        private readonly Timer timer;
        public event EventHandler<CLResolutionEventArgs> OnCLResolutionEvent;

        /// <summary>
        /// Value holds the handler and its CL session id. Tuples are immutable, so SetCLSessionId
        /// replaces the whole entry.
        /// </summary>
        private static Dictionary<uint, Tuple<ProgressUIHandler, long>> progressUIHandler = new Dictionary<uint, Tuple<ProgressUIHandler, long>>();
        public ProgressUIHandler(TimeSpan t)
        {
            // Timer.Enabled starts it at once; the default AutoReset makes it fire again every
            // interval until RaiseEvent disposes it.
            timer = new Timer(t.TotalMilliseconds);
            timer.Elapsed += Timer_Elapsed;
            timer.Enabled = true;
        }
        /// <summary>
        /// Runs on a thread-pool thread, so RaiseEvent and the subscribers may run concurrently
        /// with caller-driven events.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CLResolutionEventArgs args = new CLResolutionEventArgs();
            args.state = CLResolutionEventArgs.CLResolutionState.Timeout;
            RaiseEvent(args);
        }
        public void RaiseEvent(CLResolutionEventArgs args)
        {
            if (args.state == CLResolutionEventArgs.CLResolutionState.InProgress)
            {
                retryCount++;
            }
            else
            {
                // Any state other than InProgress detaches the timeout handler and disposes the
                // timer, so no later Timeout follows completion or an earlier Timeout.
                timer.Elapsed -= Timer_Elapsed;
                timer.Dispose();
            }
            // Every state reaches subscribers, InProgress included, after the retry count or timer
            // is updated.
            OnCLResolutionEvent(this, args);
        }
        public uint GetCLResolutionTryCount()
        {
            return retryCount;
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException if id is already registered; the session id
        /// starts at 0.
        /// </summary>
        public static void Add(uint id, ProgressUIHandler handler)
        {
            lock(progressUIHandler)
            {
                Tuple<ProgressUIHandler, long> duple = new Tuple<ProgressUIHandler, long>(handler, 0);
                progressUIHandler.Add(id, duple);
            }
        }

        public static ProgressUIHandler Get(uint id)
        {
            lock(progressUIHandler)
            {
                // Contains takes the same lock again; Monitor locks are reentrant on one thread,
                // so this does not block.
                if (Contains(id))
                {
                    Tracer.BaseClassLibrary.Trace($"In GetProgressUIHandler for id - {id}");
                    return progressUIHandler[id].Item1;
                }
                return null;
            }
        }

        public static void SetCLSessionId(uint id, long clsessionId)
        {
            lock(progressUIHandler)
            {
                try
                {
                    if (progressUIHandler.ContainsKey(id))
                    {
                        Tracer.BaseClassLibrary.Trace($"In SetCLSessionId for LaunchBoxId - {id} and CLSession id - {clsessionId}");
                        // Keeps the current handler and swaps in the new session id; an unknown id
                        // is left unregistered and nothing is written.
                        Tuple<ProgressUIHandler, long> duple = new Tuple<ProgressUIHandler, long>(Get(id), clsessionId);
                        progressUIHandler[id] = duple;
                    }
                }
                catch (Exception e)
                {
                    Tracer.BaseClassLibrary.Error("Exception while setting CL Session Id - " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Returns 0 both for an unknown id and for a handler whose session id was never set.
        /// </summary>
        public static long GetCLSessionId(uint id)
        {
            lock (progressUIHandler)
            {
                if (Contains(id))
                {
                    return progressUIHandler[id].Item2;
                }
                return 0;
            }
        }
        public static void Remove(uint id)
        {
            lock(progressUIHandler)
            {
                // Removing an absent id is a no-op; the handler's timer is not touched.
                progressUIHandler.Remove(id);
            }
        }
        
        public static bool Contains(uint id)
        {
            lock(progressUIHandler)
            {
                return progressUIHandler.ContainsKey(id);
            }
        }
    }
}

using System;
using System.Threading;

namespace Lanrora.BaseClassLibrary.IO
{
    /// <summary>
    /// Holds a named mutex for its lifetime so the same name serialises work across processes.
    /// </summary>
    public class GateKeeper : IDisposable
    {
        Mutex mutex;
        public GateKeeper(string mutexName)
        {
            try
            {
                // Opens the mutex if another process already created it; otherwise creates it
                // unowned, then waits for it either way.
                mutex = Mutex.OpenExisting(mutexName);
                mutex.WaitOne();
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                mutex = new Mutex(false, mutexName);
                mutex.WaitOne();
            }
        }

        /// <summary>
        /// The finalizer thread does not own the mutex, so it only closes the handle; the mutex is
        /// abandoned when the thread that acquired it ends.
        /// </summary>
        ~GateKeeper()
        {
            mutex.Dispose();
        }

        /// <summary>
        /// The mutex must be released on the thread that acquired it in the constructor.
        /// </summary>
        public void Dispose()
        {
            mutex.ReleaseMutex();
            mutex.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}

using System;
using System.Threading;

namespace Oblafen.Utilities
{
    /// <summary>
    /// Implements a basic semaphore.  Basically, this is a thread synchronization
    /// object that has an integer value.  When a thread acquires the Semaphore,
    /// it is blocked until the value of the Semaphore is non-zero.  When it becomes
    /// non-zero, the thread decrements it, thereby reserving permission to do something.
    /// Then, the thread proceeds.  When the thread is done, it releases the
    /// semaphore – incrementing its value.
    /// </summary>
    public class Semaphore
    {
        public Semaphore(int value)
        {
            _value = value;
        }

        /// <summary>
        /// Acquire the semaphore.  If no permits are available, wait until one is available.
        /// </summary>
        public void Acquire()
        {
            using (new OblafenLock(_sync))
            {
                while (_value <= 0)
                {
                    Monitor.Wait(_sync);
                }
                --_value;
            }
        }

        /// <summary>
        /// Acquire the semaphore, failing if no permits are available.
        /// </summary>
        /// <returns>true if successful, false if not.</returns>
        public bool AcquireNoWait()
        {
            using (new OblafenLock(_sync))
            {
                if (_value <= 0)
                {
                    return false;
                }
                else
                {
                    Acquire();
                    return true;
                }
            }
        }

        /// <summary>
        /// Increment the value of the semaphore and awaken any thread that may
        /// be in Acquire().
        /// </summary>
        public void Release()
        {
            using (new OblafenLock(_sync))
            {
                ++_value;
                if (_value > 0)
                {
                    Monitor.PulseAll(_sync);
                }
            }
        }

        private int _value;
        private Object _sync = new Object();
    }
}

using System;
using System.Threading;

namespace Oblafen.Utilities
{
    /// <summary>
    /// Holds the monitor of an object from construction until Dispose, so that
    /// <c>using (new OblafenLock(sync)) { ... }</c> guards a block like a lock statement.
    /// </summary>
    public sealed class OblafenLock : IDisposable
    {
        private readonly object _sync;

        public OblafenLock(object sync)
        {
            Monitor.Enter(sync);
            _sync = sync;
        }

        public void Dispose()
        {
            Monitor.Exit(_sync);
        }
    }
}

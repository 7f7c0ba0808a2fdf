/*
 * Connection helpers. A result holder maps types to ints. A connection subclass has a Lock method
 * that returns a disposable holding a private monitor until it is disposed, so callers can
 * serialize use of one connection in a using block.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace SQLite
{
    public class CreateTablesResult
    {
        public Dictionary<Type, int> Results { get; private set; }

        internal CreateTablesResult ()
        {
            Results = new Dictionary<Type, int> ();
        }
    }

    class SQLiteConnectionWithLock : SQLiteConnection
    {
        readonly object _lockPoint = new object ();

        public SQLiteConnectionWithLock (SQLiteConnectionString connectionString)
            : base (connectionString.DatabasePath, connectionString.StoreDateTimeAsTicks)
        {
        }

        /// <summary>
        /// Blocks until the monitor is free. Monitor is reentrant, so the same thread can nest
        /// calls. Dispose must run on the thread that took the lock, or Monitor.Exit throws
        /// SynchronizationLockException.
        /// </summary>
        public IDisposable Lock ()
        {
            return new LockWrapper (_lockPoint);
        }

        private class LockWrapper : IDisposable
        {
            object _lockPoint;

            public LockWrapper (object lockPoint)
            {
                _lockPoint = lockPoint;
                Monitor.Enter (_lockPoint);
            }

            public void Dispose ()
            {
                Monitor.Exit (_lockPoint);
            }
        }
    }
}

/*
 * Wraps Monitor for a using block. The constructor enters the lock within the timeout or throws
 * TimeoutException, and Dispose releases the lock afterwards.
 */
using System;
using System.Threading;

namespace zenlavio.Locks
{
    public class MyLock : IDisposable
    {
        private object lockObj;

        public MyLock(object lockObj, TimeSpan timeout)
        {
            this.lockObj = lockObj;

            if (!Monitor.TryEnter(this.lockObj, timeout))
            {
                throw new TimeoutException();
            }
        }

        public void Dispose()
        {
            Monitor.Exit(this.lockObj);
        }
    }
}

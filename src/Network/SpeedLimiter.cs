using System;
using System.Threading;
using zenlavio.Constants;

namespace zenlavio.Network
{
    /// <summary>
    /// Holds a downloading thread back while the manager's total rate is above MAX_DOWNLOAD_RATE.
    /// </summary>
    public class SpeedLimiter
    {
        private readonly SegmentsDownloadManager manager;
        private readonly bool hasSpeedLimit;

        public SpeedLimiter(SegmentsDownloadManager manager, bool hasSpeedLimit)
        {
            this.manager = manager;
            this.hasSpeedLimit = hasSpeedLimit;
        }

        public void Wait()
        {
            if (!hasSpeedLimit) return;

            while (manager.TotalDownloadRate > Globals.MAX_DOWNLOAD_RATE)
                Thread.Sleep(50);
        }
    }

    /// <summary>
    /// Shared read locks and an exclusive write lock, each released by disposing what it returns,
    /// on the thread that took it.
    /// </summary>
    public class ReaderWriterObjectLocker
    {
        private readonly ReaderWriterLockSlim locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public IDisposable LockForRead()
        {
            locker.EnterReadLock();
            return new Releaser(locker.ExitReadLock);
        }

        public IDisposable LockForWrite()
        {
            locker.EnterWriteLock();
            return new Releaser(locker.ExitWriteLock);
        }

        private class Releaser : IDisposable
        {
            private readonly Action release;

            public Releaser(Action release)
            {
                this.release = release;
            }

            public void Dispose()
            {
                release();
            }
        }
    }
}

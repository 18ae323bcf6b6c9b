/*
 * Drives the download of one app or video item as a list of SegmentsDownloader instances, one per
 * file; StartDownload starts only the first of them. When the first ends, Downloader_StateChanged
 * removes it, adds its size to the bytes of finished files and starts the next one. An empty list
 * means the item is complete, while an error or a pause ends the whole item and restores its
 * earlier install state. A progress timer, started once a downloader reports its remote info,
 * turns the bytes received into a percentage over all files; without a speed limit it also syncs
 * traffic over a socket, and a second timer flags a single-threaded download as slow. Access to
 * the list goes through the reader/writer lock from LockDownloadManager, and the event argument
 * types, a segment calculator, a monitor-based lock and the remote file description sit alongside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;

using Flurl.Http;

using SocketIOClient;

using MahApps.Metro.Controls;

using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Utility;
using zenlavio.Constants;
using zenlavio.Network.Model;

namespace zenlavio.Network
{
    public sealed class SegmentsDownloadManager : DownloadManagerBase
    {
        public override string DownloadFolderPath
        {
            get { return downloadFolderPath; }
        }
        private string downloadFolderPath;

        /// <summary>
        /// This is a read-only view of the list; index 0 is the file being fetched, because
        /// StartDownload starts only the front entry.
        /// </summary>
        public ReadOnlyCollection<SegmentsDownloader> Downloads
        {
            get { return downloaders.AsReadOnly(); }
        }
        private List<SegmentsDownloader> downloaders = new List<SegmentsDownloader>();

        private Timer downloadProgressTimer;
        /// <summary>
        /// Guards downloaders: adding and removing take the write side, while iteration and checks
        /// take the read side.
        /// </summary>
        private ReaderWriterObjectLocker downloadManagerSync = new ReaderWriterObjectLocker();

        /// <summary>
        /// When this is false, a socket is opened, and each progress tick updates the traffic and
        /// syncs it.
        /// </summary>
        private bool hasSpeedLimit = true;
        private SpeedLimiter speedLimiter;

        /// <summary>
        /// Sums Rate over downloaders in the Working state only, so prepared, paused or ended ones
        /// add nothing.
        /// </summary>
        public double TotalDownloadRate
        {
            get
            {
                double sum = 0;
                using (LockDownloadManager(false))
                {
                    for (int i = 0; i < Downloads.Count; i++)
                    {
                        if (Downloads[i].State == DownloaderState.Working)
                            sum += Downloads[i].Rate;
                    }
                }
                return sum;
            }
        }

        /// <summary>
        /// Percentage of totalBytes received so far across all files of the item.
        /// </summary>
        private double percentage = 0;

        private Timer averageRateTimer;
        /// <summary>
        /// Holds the first downloader's Transfered count at the previous average-rate tick; 0 means
        /// no baseline has been taken yet.
        /// </summary>
        private long transfered = 0;

        /// <summary>
        /// Sets the thread count for each file: Globals.DOWNLOAD_THREAD_NUMS when true, otherwise
        /// one.
        /// </summary>
        private bool hasMultipart = false;

        public SegmentsDownloadManager(MainWindow mainWindow, ListBoxItem viewItem, bool hasSpeedLimit = true, bool hasMultipart = false)
        {
            try
            {
                this.mainWindow = mainWindow;

                // The container is looked up in the app list first; if it does not map to an
                // AppItem there, it is taken as a VideoItem from the video list.
                var listItem = mainWindow.listBoxApps.ItemContainerGenerator.ItemFromContainer(viewItem);
                if (listItem != null && listItem is AppItem)
                    ModelItem = (AppItem)mainWindow.listBoxApps.ItemContainerGenerator.ItemFromContainer(viewItem);
                else
                    ModelItem = (VideoItem)mainWindow.listBoxVideos.ItemContainerGenerator.ItemFromContainer(viewItem);

                this.hasSpeedLimit = hasSpeedLimit;
                // Created after hasSpeedLimit is stored, because the limiter is built with that
                // flag.
                speedLimiter = new SpeedLimiter(this, this.hasSpeedLimit);

                this.hasMultipart = hasMultipart;

                // Saved so that a cancel or an error can put the item back into the state it had
                // before the download.
                backupInstallState = ModelItem.InstallState;

                if (IsModelItemApp())
                    downloadFolderPath = System.IO.Path.Combine(SettingsController.GetInstance().Options.AppDataSaveFolder, (ModelItem as AppItem).PackageId, "app");
                else
                    downloadFolderPath = System.IO.Path.Combine(SettingsController.GetInstance().Options.VideoDataSaveFolder, (ModelItem as VideoItem).Id, "video");
                
                // The socket is opened only for downloads without a speed limit, since only they
                // sync traffic.
                if (!this.hasSpeedLimit)
                    InitSocket();
                
                InitSize();
                InitControl(viewItem);

                // Queues the files without starting them; nothing runs until StartDownload.
                InitDownloader();

                SetDownloadProgressTimer();
                SetAverageRateTimer();
            }
            catch (Exception e)
            {
                // Any failure during setup is shown in a dialog rather than thrown, so the
                // constructor returns even when setup is incomplete.
                new VSMessageBox(App.ActiveWindow, "错误", "初始化下载管理器时发生错误，" + e.Message, false).ShowDialog();
            }
        }

        public void LimitSpeed()
        {
            // Delegates to the SpeedLimiter that was built with this manager's hasSpeedLimit flag.
            speedLimiter.Wait();
        }

        /// <summary>
        /// The returned object releases the lock when it is disposed, so callers hold it in a using
        /// block.
        /// </summary>
        public IDisposable LockDownloadManager(bool lockForWrite)
        {
            if (lockForWrite)
                return downloadManagerSync.LockForWrite();
            else
                return downloadManagerSync.LockForRead();
        }

        private void SetDownloadProgressTimer()
        {
            try
            {
                // Created stopped; Downloader_InfoReceived starts it, and it keeps firing until a
                // state change stops it.
                downloadProgressTimer = new Timer(Globals.CHECK_DOWNLOAD_PROGRESS_INTERVAL);
                downloadProgressTimer.Elapsed += DownloadProgressTimer_Elapsed;
                downloadProgressTimer.AutoReset = true;
            }
            catch (Exception) { }
        }

        private void DownloadProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread, so UI changes go through mainWindow.Invoke.
            var consumedTrafficInB = OnDownloaderProgressChanged();

            if (!hasSpeedLimit)
            {
                mainWindow.Invoke(new Action(() =>
                {
                    UpdateTrafficOnUI(consumedTrafficInB);
                }));

                // Wait blocks this tick until the emit finishes; the sync is skipped when
                // UserController has no user.
                if (UserController.GetInstance().User != null)
                    RealTimeController.EmitAsync(socket, "sync", new
                    {
                        traffic = UserController.GetInstance().User.Traffic,
                        timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                    }).Wait();
            }

            TryCalculateAverageRate();
        }

        private void TryCalculateAverageRate()
        {
            // The average-rate check runs only for a first file that has a single thread and is
            // not yet marked slow, so once IsDownloadSlow is set the timer is not restarted for
            // that downloader.
            if (!averageRateTimer.Enabled)
            {
                lock (downloaders[0].Threads)
                {
                    if (downloaders[0].Threads.Count == 1 && !downloaders[0].IsDownloadSlow)
                        averageRateTimer.Start();
                }
            }
        }

        private void SetAverageRateTimer()
        {
            try
            {
                averageRateTimer = new Timer(Globals.CHECK_AVERAGE_RATE_INTERVAL);
                averageRateTimer.Elapsed += AverageRateTimer_Elapsed;
                averageRateTimer.AutoReset = true;
                averageRateTimer.Enabled = false;
            }
            catch (Exception) { }
        }

        private void AverageRateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (this)
            {
                // The first tick after a start only records a baseline, so the rate is always
                // measured over one full interval.
                if (transfered == 0)
                {
                    transfered = downloaders[0].Transfered;

                    return;
                }

                // Bytes gained since the last tick, divided by the interval in seconds, give bytes
                // per second. For example, a 2000 ms interval with 1,000,000 new bytes gives
                // 500,000 bytes per second, which is compared with ten times
                // BYTES_IN_DOWNLOAD_CACHE.
                if ((downloaders[0].Transfered - transfered) / (Globals.CHECK_AVERAGE_RATE_INTERVAL / 1000d) < Globals.BYTES_IN_DOWNLOAD_CACHE * 10)
                {
                    downloaders[0].IsDownloadSlow = true;

                    // Once the download is flagged slow, the timer stops and the baseline is
                    // cleared.
                    averageRateTimer.Stop();
                    transfered = 0;

                    return;
                }

                // An interval that was fast enough moves the baseline forward for the next
                // comparison.
                transfered = downloaders[0].Transfered;
            }
        }

        /// <summary>
        /// Files are queued in download order, the APK first and then each expansion; an expansion
        /// is saved under its own Name, while the main file takes its name from the URL.
        /// </summary>
        protected override void InitDownloader()
        {
            if (IsModelItemApp())
            {
                var fileDownloadUri = (ModelItem as AppItem).ActiveVersion.ApkUri;
                
                Add(
                    fileDownloadUri,
                    System.IO.Path.Combine(downloadFolderPath, UrlHelper.GetFileName(fileDownloadUri)),
                    hasMultipart ? Globals.DOWNLOAD_THREAD_NUMS : 1,
                    false
                );

                foreach (var expansion in (ModelItem as AppItem).ActiveVersion.Expansions)
                {
                    Add(
                        expansion.Uri,
                        System.IO.Path.Combine(downloadFolderPath, expansion.Name),
                        hasMultipart ? Globals.DOWNLOAD_THREAD_NUMS : 1,
                        false
                    );
                }
            }
            else
            {
                var fileDownloadUri = (ModelItem as VideoItem).FileUri;

                Add(
                    fileDownloadUri,
                    System.IO.Path.Combine(downloadFolderPath, UrlHelper.GetFileName(fileDownloadUri)),
                    hasMultipart ? Globals.DOWNLOAD_THREAD_NUMS : 1,
                    false
                );
            }
        }

        public override void PrepareToDownload()
        {
            // Gives the item a fresh progress record at 0 and marks it as preparing before any
            // downloader starts.
            ModelItem.ModelDownloadItem = new DownloadItem(0, "72KB", sizeLiteral);
            ModelItem.InstallState = Globals.ITEM_INSTALL_STATE_PREPARING;
        }

        public override void StartDownload()
        {
            // Authentication happens just before each file starts rather than when it is queued,
            // so each later file gets its URL when its turn comes; a null result ends the item
            // with an error.
            downloaders[0].ResourceLocation = UrlHelper.GetAuthenticationUrl(downloaders[0].ResourceLocation, true);
            if (downloaders[0].ResourceLocation == null)
            {
                OnDownloadError();

                return;
            }

            downloaders[0].Start();
        }

        /// <summary>
        /// Pauses every downloader; the resulting Paused state change reaches
        /// OnDownloaderCancelled, which deletes the folder. Nothing happens once InstallEnded is
        /// set or the list is empty.
        /// </summary>
        public override void CancelDownload()
        {
            if (!InstallEnded)
            {
                using (LockDownloadManager(false))
                {
                    if (Downloads.Count() > 0)
                    {
                        // The timers stop first, so no progress tick runs against a downloader
                        // that is being paused.
                        downloadProgressTimer.Stop();
                        averageRateTimer.Stop();

                        // Pausing runs on a pool thread, so the caller does not wait for the
                        // downloaders to stop.
                        Task.Run(() =>
                        {
                            PauseAll();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Ended downloaders are removed as they finish, so an empty list means every file is done.
        /// </summary>
        public override bool IsDownloadCompleted()
        {
            using (LockDownloadManager(false))
            {
                return Downloads.Count() == 0;
            }
        }

        private void Downloader_StateChanged(object sender, EventArgs e)
        {
            SegmentsDownloader downloader = (SegmentsDownloader)sender;

            // Example with a 10 MB APK, a 5 MB expansion and a totalBytes of 15 MB: when the APK
            // ends it is removed, savedTotalBytesReceived becomes 10 MB and the expansion starts;
            // at 2 MB into it, progress reads 12 of 15 MB, or 80%.
            if (downloader.State == DownloaderState.Ended)
            {
                downloadProgressTimer.Stop();
                averageRateTimer.Stop();
                // The next file takes a fresh baseline.
                transfered = 0;

                // Removing index 0 assumes the ended downloader is first in the list, which holds
                // while downloads are started only through StartDownload.
                RemoveDownload(0);

                using (LockDownloadManager(false))
                {
                    if (downloaders.Count == 0)
                        OnDownloadCompleted();
                    else
                    {
                        // Must run before StartDownload, while savedLast still holds the finished
                        // file's size from the last progress tick.
                        OnDownloaderTotalBytesReceived();
                        StartDownload();
                    }
                }
            }
            else if (downloader.State == DownloaderState.EndedWithError)
            {
                downloadProgressTimer.Stop();
                averageRateTimer.Stop();

                // A failure in any file ends the whole item, and later files are not tried.
                OnDownloadError();
            }
            else if (downloader.State == DownloaderState.Paused)
                OnDownloaderCancelled();
        }

        public void Add(string url, string localFile, int segments, bool autoStart)
        {
            // The segment count is the thread count chosen in InitDownloader.
            SegmentsDownloader downloader = new SegmentsDownloader(this, url, localFile, segments);

            Add(downloader, autoStart);
        }

        public void Add(SegmentsDownloader downloader, bool autoStart)
        {
            // The state handler is attached before the downloader joins the list, so no state
            // change goes unseen once it can be started.
            downloader.StateChanged += Downloader_StateChanged;

            using (LockDownloadManager(true))
            {
                downloaders.Add(downloader);
            }

            OnDownloadAdded(downloader);

            if (autoStart)
                downloader.Start();
        }

        private void OnDownloadAdded(SegmentsDownloader d)
        {
            d.RestartingSegment += new EventHandler<SegmentEventArgs>(D_RestartingSegment);
            d.SegmentStoped += new EventHandler<SegmentEventArgs>(D_SegmentStoped);
            d.SegmentFailed += new EventHandler<SegmentEventArgs>(D_SegmentFailed);
            d.SegmentStarted += new EventHandler<SegmentEventArgs>(D_SegmentStarted);

            // InfoReceived is the only one of these events whose handler does anything; the
            // segment handlers are empty.
            d.InfoReceived += new EventHandler(Downloader_InfoReceived);

            d.SegmentStarting += new EventHandler<SegmentEventArgs>(D_SegmentStarting);
        }

        private void D_RestartingSegment(object sender, SegmentEventArgs e)
        {
        }

        private void D_SegmentStoped(object sender, SegmentEventArgs e)
        {
        }

        private void D_SegmentFailed(object sender, SegmentEventArgs e)
        {
        }

        private void D_SegmentStarted(object sender, SegmentEventArgs e)
        {
        }
                
        private void Downloader_InfoReceived(object sender, EventArgs e)
        {
            // Checking Enabled avoids restarting a timer that is already running; it also rearms
            // the timer for each new file after Downloader_StateChanged stopped it.
            if (!downloadProgressTimer.Enabled)
                downloadProgressTimer.Start();
        }

        private void D_SegmentStarting(object sender, SegmentEventArgs e)
        {
        }

        public void PauseDownload(int index)
        {
            PauseDownload(downloaders[index]);
        }

        private void PauseDownload(SegmentsDownloader downloader)
        {
            using (LockDownloadManager(false))
            {
                // Downloaders that have not started, have ended or are already paused are left
                // alone.
                if (downloader.State != DownloaderState.Prepared
                    && downloader.State != DownloaderState.Ended
                    && downloader.State != DownloaderState.Paused)
                {
                    downloader.Pause();
                }
            }
        }

        public void PauseAll()
        {
            using (LockDownloadManager(false))
            {
                // Unlike PauseDownload, this pauses every downloader whatever its state.
                for (int i = 0; i < Downloads.Count; i++)
                {
                    Downloads[i].Pause();
                }
            }
        }

        public void RemoveDownload(int index)
        {
            RemoveDownload(downloaders[index]);
        }

        public void RemoveDownload(SegmentsDownloader downloader)
        {
            // Pausing happens under the read lock, and only after that is the list changed under
            // the write lock.
            using (LockDownloadManager(false))
            {
                if (downloader.State != DownloaderState.Prepared
                    && downloader.State != DownloaderState.Ended
                    && downloader.State != DownloaderState.Paused)
                {
                    downloader.Pause();
                }
            }

            using (LockDownloadManager(true))
            {
                downloaders.Remove(downloader);
            }
        }

        public void RemoveEnded()
        {
            using (LockDownloadManager(true))
            {
                // Walks backwards so that RemoveAt does not shift the entries still to be checked.
                for (int i = downloaders.Count - 1; i >= 0; i--)
                {
                    if (downloaders[i].State == DownloaderState.Ended)
                        downloaders.RemoveAt(i);
                }
            }
        }

        private double OnDownloaderProgressChanged()
        {
            // The first progress tick moves the item from preparing to downloading.
            if (!ModelItem.InstallState.Equals(Globals.ITEM_INSTALL_STATE_DOWNLOADING))
                ModelItem.InstallState = Globals.ITEM_INSTALL_STATE_DOWNLOADING;

            // Kept so that OnDownloaderTotalBytesReceived can add this file's full size once it
            // ends.
            savedLast = downloaders[0].RemoteFileInfo.FileSize;

            // Bytes of finished files plus bytes of the current one give the progress over the
            // whole item.
            double totalSegmentBytesTransfered = downloaders[0].Transfered + savedTotalBytesReceived;
            percentage = totalSegmentBytesTransfered / totalBytes * 100;

            var formatBytesIn = ByteFormatter.GetFriendlyFormat(totalSegmentBytesTransfered);

            mainWindow.Invoke(new Action(() =>
            {
                // The value is truncated, not rounded, so 79.9% shows as 79.
                ModelItem.ModelDownloadItem.DownloadProgress = int.Parse(Math.Truncate(percentage).ToString());
                ModelItem.ModelDownloadItem.DownloadedSize = formatBytesIn.Item1.ToString() + formatBytesIn.Item2;
            }));

            // Returns only the bytes gained since the previous tick; for example, 13 MB now after
            // 12 MB last time gives 1 MB, which feeds the traffic update.
            var consumedBytes = totalSegmentBytesTransfered - lastBytesIn;
            lastBytesIn = totalSegmentBytesTransfered;

            return consumedBytes;
        }

        private void OnDownloaderTotalBytesReceived()
        {
            savedTotalBytesReceived += savedLast;
        }

        /// <summary>
        /// Returns true only when every downloader reports that it has stopped, which includes an
        /// empty list.
        /// </summary>
        private bool IsDownloadStopped()
        {
            using (LockDownloadManager(false))
            {
                for (int i = 0; i < Downloads.Count; i++)
                {
                    if (!Downloads[i].IsStopped())
                        return false;
                }
                return true;
            }
        }

        private void OnDownloadCompleted()
        {
            if (!hasSpeedLimit)
                UpdateTrafficAndCloseSocket();

            // All files are on disk at this point, so the item moves straight to installing before
            // listeners are told.
            ModelItem.InstallState = Globals.ITEM_INSTALL_STATE_INSTALLING;
            OnCompleted(this, EventArgs.Empty);
        }

        private void OnDownloaderCancelled()
        {
            if (!hasSpeedLimit)
                UpdateTrafficAndCloseSocket();

            ModelItem.InstallState = backupInstallState;

            // Unlike the error path, a cancel removes the whole item folder, including files
            // already finished; delete failures are ignored.
            if (System.IO.Directory.Exists(downloadFolderPath))
            {
                try
                {
                    System.IO.DirectoryInfo downDirInfo = new System.IO.DirectoryInfo(downloadFolderPath);
                    downDirInfo.Delete(true);
                }
                catch (Exception)
                {
                }
            }

            OnCancelled(this, EventArgs.Empty);

            // The cancel button is re-enabled on the UI thread once cleanup is done.
            mainWindow.Invoke(new Action(() => 
            {
                buttonCancelDownloadItem.IsEnabled = true;
            }));
        }

        private void OnDownloadError()
        {
            if (!hasSpeedLimit)
                UpdateTrafficAndCloseSocket();

            ModelItem.InstallState = backupInstallState;

            // Only the failing file is deleted; files finished earlier stay on disk.
            if (System.IO.File.Exists(downloaders[0].LocalFile))
            {
                try
                {
                    System.IO.File.Delete(downloaders[0].LocalFile);
                }
                catch (Exception)
                {
                }
            }

            OnError(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Carries a downloader and whether it is about to start; WillStart stays false unless the
    /// two-argument constructor is used.
    /// </summary>
    public class DownloaderEventArgs : EventArgs
    {
        public DownloaderEventArgs(SegmentsDownloader download)
        {
            downloader = download;
        }

        public DownloaderEventArgs(SegmentsDownloader download, bool willStart)
            : this(download)
        {
            this.willStart = willStart;
        }

        public SegmentsDownloader Downloader
        {
            get { return downloader; }
        }
        private SegmentsDownloader downloader;

        public bool WillStart
        {
            get { return willStart; }
        }
        private bool willStart;
    }

    public class SegmentEventArgs : DownloaderEventArgs
    {
        public SegmentEventArgs(SegmentsDownloader d, Segment segment)
            : base(d)
        {
            this.segment = segment;
        }

        public Segment Segment
        {
            get { return segment; }
            // The segment can be replaced after construction.
            set { segment = value; }
        }
        private Segment segment;
    }

    /// <summary>
    /// Splits a file into byte ranges, lowering the count until each range is at least
    /// MIN_SEGMENT_SIZE or only one range is left.
    /// </summary>
    public class MinSizeSegmentCalculator : ISegmentCalculator
    {
        public CalculatedSegment[] GetSegments(int segmentCount, RemoteFileInfo remoteFileInfo)
        {
            long MIN = Globals.MIN_SEGMENT_SIZE;
            // segmentCount is used as a divisor here, so it must be at least 1.
            long segSize = remoteFileInfo.FileSize / segmentCount;

            // Example with a 10-byte file, 3 segments and a minimum of 4: 10/3 is 3, which is too
            // small, so the count drops to 2 and the size becomes 5.
            while (segmentCount > 1 && segSize < MIN)
            {
                segmentCount--;
                segSize = remoteFileInfo.FileSize / segmentCount;
            }

            long currentStartPos = 0;
            List<CalculatedSegment> calculatedSegments = new List<CalculatedSegment>();
            for (int i = 0; i < segmentCount; i++)
            {
                // The last range ends at FileSize, so it takes the remainder of the integer
                // division; with no minimum in the way, 10 bytes in 3 gives 0–3, 3–6 and 6–10.
                if (segmentCount - 1 == i)
                {
                    calculatedSegments.Add(new CalculatedSegment(currentStartPos, remoteFileInfo.FileSize));
                }
                else
                {
                    calculatedSegments.Add(new CalculatedSegment(currentStartPos, currentStartPos + segSize));
                }

                // Each range starts where the previous one ends.
                currentStartPos = calculatedSegments[calculatedSegments.Count - 1].EndPosition;
            }
            return calculatedSegments.ToArray();
        }
    }

    /// <summary>
    /// Holds a monitor on the given object from construction until Dispose; as with Monitor,
    /// Dispose must run on the thread that created the object.
    /// </summary>
    public class ObjectLocker : IDisposable
    {
        private object obj;

        public ObjectLocker(object obj)
        {
            this.obj = obj;
            System.Threading.Monitor.Enter(this.obj);
        }

        public void Dispose()
        {
            System.Threading.Monitor.Exit(obj);
        }
    }

    /// <summary>
    /// Describes a remote file by type, range support, size and modification time; FileSize sets
    /// the segment sizes and the per-file totals used for progress.
    /// </summary>
    [Serializable]
    public class RemoteFileInfo
    {
        public string MimeType
        {
            get { return mimeType; }
            set { mimeType = value; }
        }
        private string mimeType;

        public bool AcceptRanges
        {
            get { return acceptRanges; }
            set { acceptRanges = value; }
        }
        private bool acceptRanges;

        public long FileSize
        {
            get { return fileSize; }
            set { fileSize = value; }
        }
        private long fileSize;

        /// <summary>
        /// Gets or sets last modification time.
        /// If has no such info, returns DateTime.MinValue.
        /// </summary>
        public DateTime LastModified
        {
            get { return lastModified; }
            set { lastModified = value; }
        }
        private DateTime lastModified = DateTime.MinValue;
    }
}

/*
 * Downloads the files of one list item, either an app's APK and expansions or a video's file, and
 * reports the outcome through the base class events. The constructor finds the item and wires
 * FileDownloader. PrepareToDownload must come before StartDownload, because each timer tick writes
 * into the DownloadItem it creates. FileDownloader's events keep a byte count, and the timer turns
 * that count into progress and traffic charges until an outcome handler stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Utility;
using static zenlavio.Constants.Globals;

namespace zenlavio.Network
{
    /// <summary>
    /// Downloads an item's files one after another with FileDownloader, for a signed-in user with
    /// traffic: progress goes to the item and the used traffic to the user, as
    /// SegmentsDownloadManager reports it.
    /// </summary>
    public sealed class FileDownloadManager : DownloadManagerBase
    {
        private FileDownloader fileDownloader;
        private Timer downloadProgressTimer;
        private double currentFileBytesReceived;
        /// <summary>
        /// Set only once every file is downloaded; CancelDownload does nothing afterwards.
        /// </summary>
        private bool completed;

        public string DataSaveFolder
        {
            get
            {
                return IsModelItemApp() ? SettingsController.GetInstance().Options.AppDataSaveFolder : SettingsController.GetInstance().Options.VideoDataSaveFolder;
            }
        }

        public override string DownloadFolderPath
        {
            get { return fileDownloader.DownloadFolderPath; }
        }

        public FileDownloadManager(MainWindow mainWindow, ListBoxItem viewItem)
        {
            try
            {
                this.mainWindow = mainWindow;

                // The app list is asked first. For a container of the video list the result is not
                // an AppItem, so the video list is asked instead.
                var listItem = mainWindow.listBoxApps.ItemContainerGenerator.ItemFromContainer(viewItem);
                if (listItem is AppItem)
                    ModelItem = (AppItem)listItem;
                else
                    ModelItem = (VideoItem)mainWindow.listBoxVideos.ItemContainerGenerator.ItemFromContainer(viewItem);

                backupInstallState = ModelItem.InstallState;

                // InitSocket reads the signed-in user's token, id and email. Any failure in these
                // steps is caught below and only shown in a message box.
                InitSocket();
                InitSize();
                InitControl(viewItem);
                InitDownloader();

                // The timer ticks repeatedly on a pool thread every
                // CHECK_DOWNLOAD_PROGRESS_INTERVAL milliseconds, from StartDownload until an
                // outcome handler stops it.
                downloadProgressTimer = new Timer(CHECK_DOWNLOAD_PROGRESS_INTERVAL);
                downloadProgressTimer.Elapsed += (sender, e) => OnDownloaderProgressChanged();
                downloadProgressTimer.AutoReset = true;
            }
            catch (Exception e)
            {
                new VSMessageBox(App.ActiveWindow, "错误", "初始化下载管理器时发生错误，" + e.Message, false).ShowDialog();
            }
        }

        protected override void InitDownloader()
        {
            List<string> urls = new List<string>();
            if (IsModelItemApp())
            {
                urls.Add((ModelItem as AppItem).ActiveVersion.ApkUri);
                urls.AddRange((ModelItem as AppItem).ActiveVersion.Expansions.Select(expansion => expansion.Uri));
            }
            else
                urls.Add((ModelItem as VideoItem).FileUri);

            fileDownloader = new FileDownloader(this, urls);
            fileDownloader.ProgressChanged += (sender, e) =>
            {
                currentFileBytesReceived = e.BytesReceived;
                savedLast = e.TotalBytesToReceive;
            };
            // Raised before each file: the finished file's size joins the saved total.
            fileDownloader.TotalBytesReceived += (sender, e) =>
            {
                // For example, when the file after a 40 MB APK starts, 40 MB joins
                // savedTotalBytesReceived. Before the first file savedLast is still 0, so nothing
                // is added.
                savedTotalBytesReceived += savedLast;
                savedLast = 0;
                currentFileBytesReceived = 0;
            };
            fileDownloader.Completed += (sender, e) => OnDownloadCompleted();
            fileDownloader.Cancelled += (sender, e) => OnDownloaderCancelled();
            fileDownloader.Error += (sender, e) => OnDownloadError();
        }

        public override void PrepareToDownload()
        {
            ModelItem.ModelDownloadItem = new DownloadItem(0, "0B", sizeLiteral);
            ModelItem.InstallState = ITEM_INSTALL_STATE_PREPARING;
        }

        public override void StartDownload()
        {
            downloadProgressTimer.Start();
            fileDownloader.Download();
        }

        public override void CancelDownload()
        {
            // A finished or installed download is left alone. The timer stops before the cancel so
            // no further ticks are scheduled.
            if (!InstallEnded && !completed)
            {
                downloadProgressTimer.Stop();
                fileDownloader.CancelDownload();
            }
        }

        public override bool IsDownloadCompleted()
        {
            return completed;
        }

        /// <summary>
        /// Shows the item's progress and takes the bytes since the last tick off the user's
        /// traffic, then tells the real-time server.
        /// </summary>
        private void OnDownloaderProgressChanged()
        {
            // Example: with 40 MB of finished files, 10 MB of the current one and 45 MB at the
            // last tick, bytesIn is 50 MB and 5 MB is charged to the user.
            double bytesIn = savedTotalBytesReceived + currentFileBytesReceived;
            var formatBytesIn = ByteFormatter.GetFriendlyFormat(bytesIn);
            double consumedBytes = bytesIn - lastBytesIn;
            lastBytesIn = bytesIn;

            // Invoke waits for the UI thread, so the traffic sent below already includes this
            // tick's charge.
            mainWindow.Invoke(new Action(() =>
            {
                ModelItem.InstallState = ITEM_INSTALL_STATE_DOWNLOADING;
                // Capped at 100; 50 MB of 80 MB gives 62, as the cast truncates.
                ModelItem.ModelDownloadItem.DownloadProgress = (int)Math.Min(100, bytesIn / totalBytes * 100);
                ModelItem.ModelDownloadItem.DownloadedSize = formatBytesIn.Item1.ToString() + formatBytesIn.Item2;
                UpdateTrafficOnUI(consumedBytes);
            }));

            if (UserController.GetInstance().User != null)
                RealTimeController.EmitAsync(socket, "sync", new
                {
                    traffic = UserController.GetInstance().User.Traffic,
                    timestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds()
                }).Wait();
        }

        private void OnDownloadCompleted()
        {
            // One last tick run by hand brings the final bytes into the progress and traffic
            // before the traffic is saved and the socket closed.
            downloadProgressTimer.Stop();
            OnDownloaderProgressChanged();
            completed = fileDownloader.DownloadEnded = true;
            UpdateTrafficAndCloseSocket();

            ModelItem.InstallState = ITEM_INSTALL_STATE_INSTALLING;
            OnCompleted(this, EventArgs.Empty);
        }

        private void OnDownloaderCancelled()
        {
            UpdateTrafficAndCloseSocket();

            ModelItem.InstallState = backupInstallState;
            OnCancelled(this, EventArgs.Empty);

            mainWindow.Invoke(new Action(() =>
            {
                buttonCancelDownloadItem.IsEnabled = true;
            }));
        }

        private void OnDownloadError()
        {
            // Bytes already downloaded stay charged; the item then returns to the install state it
            // had before the download.
            downloadProgressTimer.Stop();
            fileDownloader.DownloadEnded = true;
            UpdateTrafficAndCloseSocket();

            ModelItem.InstallState = backupInstallState;
            OnError(this, EventArgs.Empty);
        }
    }
}

using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Utility;
using static zenlavio.Constants.Globals;

namespace zenlavio.Network
{
    /// <summary>
    /// What both download managers share: the item, its size, the traffic accounting of a
    /// signed-in user, the list item's cancel button and the outcome events.
    /// </summary>
    public abstract class DownloadManagerBase
    {
        public event EventHandler Completed;
        public event EventHandler Cancelled;
        public event EventHandler Error;

        protected MainWindow mainWindow;
        protected internal string backupInstallState;
        protected string sizeLiteral;
        protected double totalBytes;
        protected double savedTotalBytesReceived;
        protected double savedLast;
        protected double lastBytesIn;
        protected SocketIO socket;
        protected internal Button buttonCancelDownloadItem;

        public DownloadableItem ModelItem { get; set; }

        /// <summary>
        /// Set once the downloaded files were installed; a cancel is then ignored.
        /// </summary>
        public bool InstallEnded { get; set; }

        public abstract string DownloadFolderPath { get; }

        public bool IsModelItemApp()
        {
            return ModelItem is AppItem;
        }

        /// <summary>
        /// Connects to the traffic namespace as the signed-in user, in the background.
        /// </summary>
        protected void InitSocket()
        {
            UserController userController = UserController.GetInstance();
            socket = RealTimeController.GetSocket(TRAFFIC_NAMESPACE_ABSOLUTE_PATH, new Dictionary<string, string>() {
                    { "token", userController.Token },
                    { "userId", userController.User.Id },
                    { "email", userController.User.Email }
                });
            Task.Run(() => RealTimeController.ConnectAsync(socket, new Dictionary<string, Action<SocketIOResponse>>()));
        }

        /// <summary>
        /// The item's total from its size strings: an app's APK and expansions, or a video's file.
        /// </summary>
        protected void InitSize()
        {
            IEnumerable<string> sizes = IsModelItemApp()
                ? new[] { (ModelItem as AppItem).ActiveVersion.ApkSize }.Concat((ModelItem as AppItem).ActiveVersion.Expansions.Select(expansion => expansion.Size))
                : new[] { (ModelItem as VideoItem).Size };
            totalBytes = sizes.Sum(ByteFormatter.GetBytes);
            sizeLiteral = ByteFormatter.GetFriendlySize(totalBytes);
        }

        protected void InitControl(ListBoxItem viewItem)
        {
            ContentPresenter presenter = ControlHelper.FindVisualChild<ContentPresenter>(viewItem);
            buttonCancelDownloadItem = (Button)presenter.ContentTemplate.FindName("buttonCancelDownloadItem", presenter);
        }

        /// <summary>
        /// Takes the bytes just downloaded off the user's traffic and shows what is left. Runs on
        /// the UI thread.
        /// </summary>
        protected void UpdateTrafficOnUI(double consumedBytes)
        {
            UserItem user = UserController.GetInstance().User;
            if (user == null) return;
            user.Traffic = Math.Max(0, user.Traffic - consumedBytes);
            mainWindow.ShowTraffic();
        }

        protected void UpdateTrafficAndCloseSocket()
        {
            UserController userController = UserController.GetInstance();
            if (userController.User != null)
                userController.UpdateTraffic(userController.User.Id, userController.User.Traffic);
            RealTimeController.DisconnectFromClientAsync(socket).Wait();
        }

        protected virtual void OnCompleted(object sender, EventArgs e)
        {
            Completed?.Invoke(sender, e);
        }

        protected virtual void OnCancelled(object sender, EventArgs e)
        {
            Cancelled?.Invoke(sender, e);
        }

        protected virtual void OnError(object sender, EventArgs e)
        {
            Error?.Invoke(sender, e);
        }

        protected abstract void InitDownloader();

        public abstract void PrepareToDownload();

        public abstract void StartDownload();

        public abstract void CancelDownload();

        public abstract bool IsDownloadCompleted();
    }
}

/*
 * Drives the main window. It fills the app and video lists from their controllers in the
 * background, polls the headset on a one-shot timer, and keeps the installed list and each
 * catalogue app's install state in step. A download click picks a manager based on the user's
 * traffic and the multipart setting, and keeps that manager in downloadManagers until it cancels,
 * fails, or is completed and installed. Background work makes every UI change through the
 * Dispatcher and takes the LockHolder locks in connection, installed apps, apps order.
 */
using Microsoft.Win32;
using Semver;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Network;
using zenlavio.Utility;
using zenlavio.Watermark;
using static zenlavio.Constants.Globals;

namespace zenlavio
{
    /// <summary>
    /// The catalogue of apps and videos with their downloads, the apps on the headset, manual
    /// installs and the account.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Holds one entry per item that is downloading or waiting to install. An entry blocks a
        /// second download of the same item. It is removed on cancel, on error, on a failed start,
        /// or after installing.
        /// </summary>
        private readonly Dictionary<DownloadableItem, DownloadManagerBase> downloadManagers = new Dictionary<DownloadableItem, DownloadManagerBase>();
        /// <summary>
        /// AutoReset is off so that one poll never overlaps the next; the handler restarts the
        /// timer when it finishes.
        /// </summary>
        private readonly Timer checkSystemTimer = new Timer(CHECK_SYSTEM_INTERVAL) { AutoReset = false };
        private bool isQuestConnected;
        private PublishWindow publishWindow;

        public ObservableCollection<InstalledApp> InstalledApps { get; } = new ObservableCollection<InstalledApp>();

        public MainWindow()
        {
            InitializeComponent();
            // The lists bind to the controllers' FilterItems, which the filter and search handlers
            // change. Loading adds to AppItems and VideoItems.
            listBoxApps.ItemsSource = AppController.GetInstance().FilterItems;
            listBoxVideos.ItemsSource = VideoController.GetInstance().FilterItems;
            listBoxInstalledApps.ItemsSource = InstalledApps;
            // Index 0 is a prepended entry that ComboBoxVideoFilter_SelectionChanged maps to
            // TYPE_ALL; every later entry is a type name, lowercased to form the filter.
            comboBoxVideoFilter.ItemsSource = new[] { "全部" }.Concat(DataSource.VideoTypeNames).ToList();
            checkBoxMultipart.IsChecked = SettingsController.GetInstance().Options.UseMultipartDownload;
            checkSystemTimer.Elapsed += CheckSystemTimer_Elapsed;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Called here rather than in the constructor because the adorner layer may not exist
            // before the window loads; UpdateWatermark returns early without one.
            UpdateWatermark(textBoxSearchApps, "搜索应用");
            UpdateWatermark(textBoxSearchVideos, "搜索视频");
            LoadCatalogue();
            // Polling starts alongside catalogue loading. The catalogue task loads the installed
            // apps again once its apps are in, if a poll has already seen the headset.
            checkSystemTimer.Start();
        }

        private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            checkSystemTimer.Stop();
            // Only a signed-in user is signed out, since SignOut reads User.Email.
            if (UserController.GetInstance().User != null)
                SignOut();
        }

        /// <summary>
        /// Loads the approved apps and videos in the background, shows them all, then fetches
        /// their logos and matches the headset's apps against the catalogue.
        /// </summary>
        private void LoadCatalogue()
        {
            AppController appController = AppController.GetInstance();
            VideoController videoController = VideoController.GetInstance();
            Task.Run(() =>
            {
                // LoadAppsLock keeps LoadInstalledApps from matching against AppItems while the
                // list is being filled; each item is added on the UI thread because the list is
                // bound.
                lock (LockHolder.LoadAppsLock)
                    appController.InitAppItems(item => Dispatcher.Invoke(() => appController.AppItems.Add(item)));
                // Moving from no selection to index 0 fires ComboBoxAppFilter_SelectionChanged,
                // which builds the first filtered view.
                Dispatcher.Invoke(() => comboBoxAppFilter.SelectedIndex = 0);
                appController.InitAppImages();
                // A poll that ran earlier may have matched against an empty or partial catalogue,
                // so the match is redone now that AppItems is complete.
                if (isQuestConnected)
                    LoadInstalledApps(null);
            });
            Task.Run(() =>
            {
                videoController.InitVideoItems(item => Dispatcher.Invoke(() => videoController.VideoItems.Add(item)));
                Dispatcher.Invoke(() => comboBoxVideoFilter.SelectedIndex = 0);
                videoController.InitVideoImages();
            });
        }

        private void ComboBoxAppFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxAppFilter.SelectedItem == null) return;
            // Each ComboBoxItem's Tag must name an AppFilter member, or Enum.Parse throws. All
            // maps to SOURCE_ALL; any other member's name is lowercased into a source value.
            AppFilter filter = Enum.Parse<AppFilter>((string)((ComboBoxItem)comboBoxAppFilter.SelectedItem).Tag);
            AppController.GetInstance().Filter(filter == AppFilter.All ? SOURCE_ALL : filter.ToString().ToLower());
        }

        private void ComboBoxVideoFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBoxVideoFilter.SelectedItem == null) return;
            VideoController.GetInstance().Filter(comboBoxVideoFilter.SelectedIndex == 0 ? TYPE_ALL : ((string)comboBoxVideoFilter.SelectedItem).ToLower());
        }

        private void TextBoxSearchApps_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateWatermark(textBoxSearchApps, "搜索应用");
            // An empty box reapplies the current combo filter by calling its handler directly;
            // that handler does not use the null arguments.
            if (textBoxSearchApps.Text.Length > 0)
                AppController.GetInstance().Search(textBoxSearchApps.Text);
            else
                ComboBoxAppFilter_SelectionChanged(null, null);
        }

        private void TextBoxSearchVideos_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateWatermark(textBoxSearchVideos, "搜索视频");
            if (textBoxSearchVideos.Text.Length > 0)
                VideoController.GetInstance().Search(textBoxSearchVideos.Text);
            else
                ComboBoxVideoFilter_SelectionChanged(null, null);
        }

        /// <summary>
        /// Shows the watermark while the box is empty.
        /// </summary>
        private static void UpdateWatermark(TextBox textBox, string watermark)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(textBox);
            if (layer == null) return;
            Adorner[] adorners = layer.GetAdorners(textBox);
            // GetAdorners returns null rather than an empty array when nothing is attached, so
            // null means no watermark yet; this keeps repeated calls from stacking watermarks.
            if (textBox.Text.Length == 0 && adorners == null)
                layer.Add(new WatermarkAdorner(textBox, watermark));
            else if (textBox.Text.Length > 0 && adorners != null)
                foreach (Adorner adorner in adorners)
                    layer.Remove(adorner);
        }

        private void ButtonDownloadItem_Click(object sender, RoutedEventArgs e)
        {
            DownloadableItem item = (DownloadableItem)((FrameworkElement)sender).DataContext;
            ListBox listBox = item is AppItem ? listBoxApps : listBoxVideos;
            StartDownload((ListBoxItem)listBox.ItemContainerGenerator.ContainerFromItem(item), item);
        }

        /// <summary>
        /// A guest, or a user without traffic, downloads with the speed limit; a user with traffic
        /// downloads in parts when the option is on, else file by file.
        /// </summary>
        private void StartDownload(ListBoxItem container, DownloadableItem item)
        {
            // With no container the row has not been generated, for example when it is scrolled
            // out of a virtualized list, and the click does nothing. A second click while a
            // manager exists for the item also does nothing.
            if (container == null || downloadManagers.ContainsKey(item)) return;
            if (item is AppItem app)
            {
                // The app may have changed since the catalogue loaded. A non-null latest copy,
                // looked up by Id and UpdateDate, replaces the version data used for the download.
                AppItem latestApp = AppController.GetInstance().GetLatestApp(app.Id, app.UpdateDate);
                if (latestApp != null)
                {
                    app.Versions = latestApp.Versions;
                    app.ActiveVersion = latestApp.ActiveVersion;
                    app.UpdateDate = latestApp.UpdateDate;
                }
                if (app.ActiveVersion == null)
                {
                    new VSMessageBox(this, "错误", "该应用没有可下载的版本！", false).ShowDialog();
                    return;
                }
            }

            UserItem user = UserController.GetInstance().User;
            DownloadManagerBase manager;
            // Traffic at or below zero counts as none: a user with 0 bytes left gets the same
            // speed-limited manager as a guest.
            if (user == null || user.Traffic <= 0)
                manager = new SegmentsDownloadManager(this, container);
            else if (SettingsController.GetInstance().Options.UseMultipartDownload)
                manager = new SegmentsDownloadManager(this, container, false, true);
            else
                manager = new FileDownloadManager(this, container);

            downloadManagers[item] = manager;
            // Each handler posts to the UI thread, so downloadManagers is only changed there.
            manager.Completed += (sender, e) => Dispatcher.InvokeAsync(() => InstallDownloadedItem(manager));
            manager.Cancelled += (sender, e) => Dispatcher.InvokeAsync(() => downloadManagers.Remove(item));
            manager.Error += (sender, e) => Dispatcher.InvokeAsync(() =>
            {
                downloadManagers.Remove(item);
                new VSMessageBox(this, "错误", "下载失败！", false).ShowDialog();
            });

            try
            {
                manager.PrepareToDownload();
                // The download is counted only after PrepareToDownload succeeds, so a failed
                // preparation is not counted.
                if (item is AppItem)
                    AppController.GetInstance().IncrementAppDownload(this, item);
                else
                    VideoController.GetInstance().IncrementVideoDownload(this, item);
                manager.StartDownload();
            }
            catch (Exception e)
            {
                // Any failure in preparing, counting or starting unregisters the manager, so the
                // item can be tried again.
                downloadManagers.Remove(item);
                new VSMessageBox(this, "错误", "无法开始下载，" + e.Message, false).ShowDialog();
            }
        }

        private void ButtonCancelDownloadItem_Click(object sender, RoutedEventArgs e)
        {
            // A completed manager stays registered until its install window closes; the
            // IsDownloadCompleted check keeps cancel from acting during that time.
            if (downloadManagers.TryGetValue((DownloadableItem)((FrameworkElement)sender).DataContext, out DownloadManagerBase manager) && !manager.IsDownloadCompleted())
            {
                // The manager re-enables its button once cancelled; the rows may have been rebuilt.
                manager.buttonCancelDownloadItem = (Button)sender;
                // Disabled at once so that repeated clicks do not cancel twice.
                manager.buttonCancelDownloadItem.IsEnabled = false;
                manager.CancelDownload();
            }
        }

        /// <summary>
        /// Installs the downloaded folder on the headset. A matched app's state comes from the
        /// install window; otherwise the result decides.
        /// </summary>
        private void InstallDownloadedItem(DownloadManagerBase manager)
        {
            DownloadableItem item = manager.ModelItem;
            // ShowDialog blocks until the install window closes. Null or false restores
            // manager.backupInstallState.
            bool? installed = new ManualInstallWindow(this, new[] { manager.DownloadFolderPath }).ShowDialog();
            manager.InstallEnded = true;
            downloadManagers.Remove(item);
            if (installed != true)
                item.InstallState = manager.backupInstallState;
            else if (item.InstallState == ITEM_INSTALL_STATE_INSTALLING)
                item.InstallState = ITEM_INSTALL_STATE_INSTALLED;
        }

        private void CheckSystemTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            bool connected;
            lock (LockHolder.CheckQuestConnectionLock)
                connected = QuestHelper.IsQuestConnected();
            // Only transitions act. Connecting loads the installed apps; disconnecting clears the
            // list and shows the not-connected text. A steady state does nothing.
            if (connected && !isQuestConnected)
                LoadInstalledApps(null);
            else if (!connected && isQuestConnected)
                Dispatcher.Invoke(() =>
                {
                    InstalledApps.Clear();
                    textBlockSpaceDescription.Text = "未连接设备";
                });
            isQuestConnected = connected;
            // Restarted at the end, so the next poll comes a full interval after this one
            // finishes.
            checkSystemTimer.Start();
        }

        /// <summary>
        /// Reads the headset's apps in the background, matches them against the catalogue, shows
        /// them and the free space, re-enables the app list, then runs onLoaded. Icons follow.
        /// </summary>
        public void LoadInstalledApps(Action onLoaded)
        {
            Task.Run(() =>
            {
                List<InstalledApp> apps = new List<InstalledApp>();
                // Taken in LockHolder's order: connection, installed apps, apps. The catalogue
                // load and the timer each hold just one of them.
                lock (LockHolder.CheckQuestConnectionLock)
                {
                    lock (LockHolder.LoadInstalledAppsLock)
                    {
                        lock (LockHolder.LoadAppsLock)
                        {
                            // Only lines starting with "package:" are kept. The prefix is cut off,
                            // for example "package:com.example.app" becomes "com.example.app", and
                            // that id's version code and name are read from the device.
                            foreach (string line in AdbHelper.GetPackages("-3").Split('\n').Select(line => line.Trim()).Where(line => line.StartsWith("package:")))
                                apps.Add(new InstalledApp(PackageHelper.GetMetaData(line.Substring("package:".Length))));
                            foreach (AppItem appItem in AppController.GetInstance().AppItems)
                            {
                                InstalledApp installedApp = apps.FirstOrDefault(app => app.PackageId == appItem.PackageId);
                                // A catalogue app missing from the headset is reset to UNINSTALLED
                                // only if it was INSTALLED or HASUPDATE, so INSTALLING, set during
                                // an install, is left alone.
                                if (installedApp != null)
                                    MatchCatalogue(installedApp, appItem);
                                else if (appItem.InstallState == ITEM_INSTALL_STATE_INSTALLED || appItem.InstallState == ITEM_INSTALL_STATE_HASUPDATE)
                                    appItem.InstallState = ITEM_INSTALL_STATE_UNINSTALLED;
                            }
                        }
                    }
                }
                // Read after the locks are released.
                string space = GetAvailableSpace();
                Dispatcher.Invoke(() =>
                {
                    InstalledApps.Clear();
                    foreach (InstalledApp app in apps)
                        InstalledApps.Add(app);
                    textBlockSpaceDescription.Text = space;
                    // onLoaded runs on the UI thread after the list, the space text and the app
                    // list's enabled state are updated.
                    listBoxApps.IsEnabled = true;
                    onLoaded?.Invoke();
                });
                // Icons are fetched one at a time after the list is shown, so rows appear first
                // and icons fill in as Icon is set on this worker thread.
                foreach (InstalledApp app in apps)
                    app.Icon = WebHelper.GetAppIcon(app.PackageId);
            });
        }

        /// <summary>
        /// As the install window does it: names from the catalogue, and the button highlighted
        /// and the catalogue item marked when the catalogue's version is newer.
        /// </summary>
        private static void MatchCatalogue(InstalledApp installedApp, AppItem appItem)
        {
            installedApp.Name = appItem.Name;
            // One fixed package id gets a fixed Chinese name instead of the catalogue's.
            installedApp.ChineseName = installedApp.PackageId == BEAT_SABER_PACKAGE_ID ? "节奏光剑" : appItem.ChineseName;
            installedApp.IsInRepository = true;
            bool hasUpdate;
            try
            {
                // OptionalMinorPatch lets short codes parse: "12" reads as 12.0.0. A catalogue
                // "13" against an installed "12" compares as greater than 0, which flags an
                // update.
                hasUpdate = SemVersion.CompareSortOrder(SemVersion.Parse(appItem.ActiveVersion.VersionCode, SemVersionStyles.OptionalMinorPatch), SemVersion.Parse(installedApp.VersionCode, SemVersionStyles.OptionalMinorPatch)) > 0;
            }
            catch (Exception)
            {
                // A code that does not parse as a version, or a null ActiveVersion, counts as no
                // update rather than failing the load.
                hasUpdate = false;
            }
            installedApp.ButtonBackgroundColor = hasUpdate ? CColors.ButtonHighlightBackground : CColors.ButtonNormalBackground;
            appItem.InstallState = hasUpdate ? ITEM_INSTALL_STATE_HASUPDATE : ITEM_INSTALL_STATE_INSTALLED;
        }

        /// <summary>
        /// The free and total space of the headset's storage, from df's 1K blocks.
        /// </summary>
        public string GetAvailableSpace()
        {
            // Each line is read as a df row: column 1 is the total, column 3 the available size,
            // both in 1K blocks, and column 5 the mount point.
            foreach (string line in AdbHelper.GetDiskSpaceDetails().Split('\n'))
            {
                string[] columns = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // The first row mounted at one of the three paths wins. For example, a total of
                // 100000 and 40000 available become 40000×BYTES_IN_KB over 100000×BYTES_IN_KB
                // before formatting.
                if (columns.Length >= 6 && new[] { "/storage/emulated", "/sdcard", "/data" }.Contains(columns[5])
                    && long.TryParse(columns[1], out long total) && long.TryParse(columns[3], out long available))
                    return "可用空间：" + ByteFormatter.GetFriendlySize(available * BYTES_IN_KB) + " / " + ByteFormatter.GetFriendlySize(total * BYTES_IN_KB);
            }
            // Also returned when no row matches, so empty or unexpected output reads as not
            // connected.
            return "未连接设备";
        }

        /// <summary>
        /// Shows the catalogue's app in the app list, then downloads it there once the list has
        /// made its row.
        /// </summary>
        private void ButtonDownloadInstalledApp_Click(object sender, RoutedEventArgs e)
        {
            InstalledApp installedApp = (InstalledApp)((FrameworkElement)sender).DataContext;
            AppItem appItem = AppController.GetInstance().AppItems.FirstOrDefault(item => item.PackageId == installedApp.PackageId);
            if (!installedApp.IsInRepository || appItem == null) return;
            if (!AppController.GetInstance().FilterItems.Contains(appItem))
                textBoxSearchApps.Text = appItem.PackageId;
            tabControlMain.SelectedIndex = 0;
            listBoxApps.ScrollIntoView(appItem);
            // Posted at Loaded priority so that it runs after layout has generated the row; if the
            // container is still null, StartDownload does nothing.
            Dispatcher.InvokeAsync(() => StartDownload((ListBoxItem)listBoxApps.ItemContainerGenerator.ContainerFromItem(appItem), appItem), DispatcherPriority.Loaded);
        }

        private void ButtonInstallFiles_Click(object sender, RoutedEventArgs e)
        {
            CenterFileDialogHelper.CenterFileDialog(this);
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Multiselect = true,
                Filter = "应用和视频|*" + APK_FILE_EXTENSION + ";*" + OBB_FILE_EXTENSION + ";" + string.Join(";", VIDEO_FILE_EXTENSIONS.Select(extension => "*" + extension)) + "|所有文件|*.*"
            };
            if (dialog.ShowDialog(this) == true)
                new ManualInstallWindow(this, dialog.FileNames).ShowDialog();
        }

        private void ButtonInstallFolder_Click(object sender, RoutedEventArgs e)
        {
            CenterFileDialogHelper.CenterFileDialog(this);
            OpenFolderDialog dialog = new OpenFolderDialog() { Multiselect = true };
            if (dialog.ShowDialog(this) == true)
                new ManualInstallWindow(this, dialog.FolderNames).ShowDialog();
        }

        private void ButtonSignIn_Click(object sender, RoutedEventArgs e)
        {
            UserController userController = UserController.GetInstance();
            // A null Message falls back to the cannot-reach-server text.
            if (!userController.Authenticate(textBoxEmail.Text.Trim(), passwordBox.Password))
            {
                new VSMessageBox(this, "登录", userController.Message ?? "无法连接服务器！", false).ShowDialog();
                return;
            }
            // Authentication and login are separate steps; if login fails, the authenticated
            // account is cleared before the error is shown.
            if (!userController.Login(userController.User.Email, "true", Environment.MachineName))
            {
                userController.ClearAccount();
                new VSMessageBox(this, "登录", "登录失败！", false).ShowDialog();
                return;
            }
            userController.InitSocket();
            userController.StartKeepRunningTimer();
            passwordBox.Clear();
            ShowAccount();
        }

        private void ButtonSignOut_Click(object sender, RoutedEventArgs e)
        {
            SignOut();
            ShowAccount();
        }

        private void SignOut()
        {
            UserController userController = UserController.GetInstance();
            // An open publish window is closed before the account is cleared; IsLoaded tells
            // whether the kept reference is still open.
            if (publishWindow != null && publishWindow.IsLoaded)
                publishWindow.Close();
            userController.StopKeepRunningTimer();
            userController.StopRunning();
            // Needs a non-null User. The closing handler checks for one, and the sign-out button
            // sits on the account panel, which is shown only when a user is signed in.
            userController.Logout(userController.User.Email, "false");
            userController.ClearAccount();
        }

        private void ShowAccount()
        {
            UserItem user = UserController.GetInstance().User;
            panelSignIn.Visibility = user == null ? Visibility.Visible : Visibility.Collapsed;
            panelAccount.Visibility = user == null ? Visibility.Collapsed : Visibility.Visible;
            if (user == null) return;
            textBlockUser.Text = user.Username + "（" + user.Email + "）";
            ShowTraffic();
        }

        /// <summary>
        /// The signed-in user's traffic left; called on the UI thread.
        /// </summary>
        public void ShowTraffic()
        {
            UserItem user = UserController.GetInstance().User;
            if (user != null)
                textBlockTraffic.Text = "剩余流量：" + ByteFormatter.GetFriendlySize(user.Traffic);
        }

        private void ButtonRefreshTraffic_Click(object sender, RoutedEventArgs e)
        {
            UserController userController = UserController.GetInstance();
            if (userController.GetTraffic(userController.User.Id))
                ShowTraffic();
            else
                new VSMessageBox(this, "错误", "无法获取流量！", false).ShowDialog();
        }

        private void CheckBoxMultipart_Changed(object sender, RoutedEventArgs e)
        {
            // Unchecked and indeterminate both store false. StartDownload reads the option each
            // time, so the change applies to downloads started afterwards.
            SettingsController.GetInstance().Options.UseMultipartDownload = checkBoxMultipart.IsChecked == true;
        }

        private void ButtonPublish_Click(object sender, RoutedEventArgs e)
        {
            // A closed window is replaced by a new one; an open one is reused and brought to the
            // front by Activate.
            if (publishWindow == null || !publishWindow.IsLoaded)
            {
                publishWindow = new PublishWindow() { Owner = this };
                publishWindow.Show();
            }
            publishWindow.Activate();
        }
    }
}

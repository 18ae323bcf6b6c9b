/*
 * Installs the given files and folders onto the connected device from a background task started by
 * the constructor, one file at a time in the order given. Folders are walked recursively, and each
 * file is routed by extension: video files are copied, apk files are reinstalled, and other files
 * are pushed as obb data into a package folder. After each install the main window's free-space
 * text is refreshed, and a successful apk install also updates the main window's installed-app
 * list and repository items. When the task ends and the window is still open, the dialog result
 * reports whether anything was installed; closing the window cancels the task and waits for it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Flurl;
using Semver;
using zenlavio.Constants;
using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Utility;

namespace zenlavio
{
    /// <summary>
    /// Interaction logic for ManualInstallWindow.xaml
    /// </summary>
    public partial class ManualInstallWindow
    {
        /// <summary>
        /// isClosing is set by the Closing handler and read by the background task; installed
        /// becomes true after any successful install and is never reset.
        /// </summary>
        private bool isClosing, installed;
        private readonly MainWindow parent;
        private Task task;
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Taken from cts once in the constructor and checked by the task between files, so
        /// cancelling cts stops the work before the next file starts.
        /// </summary>
        private readonly CancellationToken ct;

        public ManualInstallWindow(MainWindow owner, string[] paths)
        {
            InitializeComponent();
            Owner = owner;
            parent = owner;
            ct = cts.Token;

            // The work starts here, before the window is shown, so messages may be posted while
            // the window is still loading.
            InstallGame(paths);
        }

        public void InstallGame(string[] paths)
        {
            // Passing ct to Task.Run means a token that is already cancelled stops the task before
            // it runs; later cancellation surfaces as an exception thrown from InstallFile.
            task = Task.Run(async () =>
            {
                ct.ThrowIfCancellationRequested();
                foreach (var path in paths)
                {
                    var isDirectory = IsDirectory(path);
                    if (isDirectory == null)
                    {
                        // A path that is neither a folder nor a file is reported and skipped after
                        // a two-second pause, so the message stays readable before the next one
                        // replaces it.
                        DisplayMessage($"无法找到路径{path}！", false);
                        await Task.Delay(2000);
                        continue;
                    }
                    if (isDirectory.Value)
                    {
                        var directoryInfo = new DirectoryInfo(path);
                        // AllDirectories includes files in every subfolder, so a folder holding a
                        // package-named subfolder with obb data reaches the obb branch of
                        // InstallAppAsync.
                        var fileInfos = directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories);
                        foreach (var fileInfo in fileInfos)
                        {
                            await InstallFile(fileInfo.FullName);
                            parent.Dispatcher.Invoke(() =>
                            {
                                parent.textBlockSpaceDescription.Text = parent.GetAvailableSpace();
                            });
                        }
                        continue;
                    }
                    await InstallFile(path);
                    parent.Dispatcher.Invoke(() =>
                    {
                        parent.textBlockSpaceDescription.Text = parent.GetAvailableSpace();
                    });
                }
                // Skipped when closing, because the window is already going away and its result is
                // no longer used.
                if (!isClosing)
                {
                    SetDialogResult();
                }
            }, ct);
        }

        private void SetDialogResult()
        {
            parent.Dispatcher.Invoke(() =>
            {
                // The result is true if at least one file of any kind was installed, even when
                // others failed. Checked again here, on the window's thread, in case the window
                // closed after the task's check.
                if (!isClosing)
                {
                    DialogResult = installed;
                }
            });
        }

        private void DisplayMessage(string title, bool hasProgress, bool isApp = true)
        {
            // Runs on the application's UI thread, since this is called from the background task.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Title = isApp ? "手动安装游戏" : "手动安装视频";
                textBlockInstallTitle.Text = title;
                progressBarInstall.Visibility = hasProgress ? Visibility.Visible : Visibility.Collapsed;
                // UpdateLayout first makes ActualWidth and ActualHeight reflect the new text, so
                // ArrangeLayout re-centres the window for its new size.
                UpdateLayout();
                ArrangeLayout();
            });
        }

        private async Task InstallFile(string path)
        {
            if (ct.IsCancellationRequested)
            {
                // Throws OperationCanceledException, which ends the whole install task; the
                // Closing handler catches it.
                ct.ThrowIfCancellationRequested();
            }
            foreach (var extension in Globals.VIDEO_FILE_EXTENSIONS)
            {
                // The extension is lowercased before comparing, so for example "CLIP.MP4" and
                // "clip.mp4" are both treated as videos.
                if (Path.GetExtension(path).ToLower() != extension)
                {
                    continue;
                }
                InstallVideo(path);
                return;
            }
            await InstallAppAsync(path);
        }

        private void InstallVideo(string path)
        {
            var filename = Path.GetFileName(path);
            DisplayMessage($"正在安装{filename}", true, false);
            AdbHelper.CopyVideo(path, filename);
            // Set without checking the copy result, so any video reaching this line counts as
            // installed.
            installed = true;
        }

        private async Task InstallAppAsync(string path)
        {
            //Install apk
            if (Path.GetExtension(path).Equals(Globals.APK_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                DisplayMessage($"正在安装{Path.GetFileName(path)}", true);
                var packageId = PackageHelper.GetPackageId(path);
                // The old package is removed before installing, so the new apk replaces any
                // installed copy even when a plain update would be refused.
                AdbHelper.UninstallApk(packageId);
                var result = AdbHelper.InstallApk(path);
                // The install output, trimmed, must end with "Success"; any other output counts as
                // a failure and leaves installed unchanged.
                if (!result.Trim().EndsWith("Success"))
                {
                    DisplayMessage($"安装{Path.GetFileName(path)}失败！", false);
                    await Task.Delay(2000);
                    return;
                }

                QuestUserHelper.PushUserJsons();

                // All three locks are taken in this fixed order, so the lists are not reloaded by
                // other code while this one edits them.
                lock (LockHolder.CheckQuestConnectionLock)
                {
                    lock (LockHolder.LoadInstalledAppsLock)
                    {
                        lock (LockHolder.LoadAppsLock)
                        {
                            if (QuestHelper.IsQuestConnected())
                            {
                                // Without a package id the app cannot be matched, so the whole
                                // installed list is disabled and reloaded instead.
                                if (packageId == null) //Sth. is wrong
                                {
                                    parent.Dispatcher.Invoke(() =>
                                    {
                                        parent.listBoxApps.IsEnabled = false;
                                        parent.LoadInstalledApps(null);
                                    });
                                }
                                else //Normal
                                {
                                    //Update parent's list
                                    var installedPackageIds = parent.InstalledApps.Select(installedApp => installedApp.PackageId).ToList();
                                    InstalledApp theApp = null;
                                    if (installedPackageIds.Contains(packageId))
                                    {
                                        // The projected id list keeps the order of InstalledApps,
                                        // so an index found in it selects the same app there.
                                        var index = installedPackageIds.IndexOf(packageId);
                                        theApp = parent.InstalledApps.ElementAt(index);
                                    }
                                    if (theApp == null)
                                    {
                                        var package = PackageHelper.GetMetaData(packageId);
                                        // The new entry is created and inserted on the UI thread
                                        // because InstalledApps belongs to the main window; the
                                        // icon is then fetched on a separate task so this install
                                        // does not wait on it.
                                        parent.Dispatcher.Invoke(() =>
                                        {
                                            theApp = new InstalledApp(package);
                                            parent.InstalledApps.Insert(0, theApp);
                                        });
                                        Task.Run(() =>
                                        {
                                            theApp.Icon = WebHelper.GetAppIcon(theApp.PackageId);
                                        });
                                    }
                                    else
                                    {
                                        // An app already in the list keeps its entry and only gets
                                        // its version fields refreshed.
                                        theApp.VersionCode = PackageHelper.GetVersionCode(packageId);
                                        theApp.VersionName = PackageHelper.GetVersionName(packageId);
                                    }

                                    //Update main window's Items
                                    var appItems = AppController.GetInstance().AppItems;
                                    foreach (var appItem in appItems)
                                    {
                                        if (!appItem.PackageId.Equals(packageId))
                                        {
                                            continue;
                                        }
                                        theApp.Name = appItem.Name;
                                        if (theApp.PackageId == Globals.BEAT_SABER_PACKAGE_ID)
                                        {
                                            // Apps with this one package id get a fixed Chinese
                                            // name instead of the repository's.
                                            theApp.ChineseName = "节奏光剑";
                                        }
                                        else
                                        {
                                            theApp.ChineseName = appItem.ChineseName;
                                        }

                                        theApp.IsInRepository = true;

                                        // OptionalMinorPatch lets short versions parse, so "1"
                                        // reads as 1.0.0; a repository version of "1.2" against an
                                        // installed "1.1" compares greater than zero and
                                        // highlights the button.
                                        if (SemVersion.CompareSortOrder(SemVersion.Parse(appItem.ActiveVersion.VersionCode, SemVersionStyles.OptionalMinorPatch), SemVersion.Parse(theApp.VersionCode, SemVersionStyles.OptionalMinorPatch)) > 0)
                                        {
                                            theApp.ButtonBackgroundColor = CColors.ButtonHighlightBackground;
                                        }
                                        else
                                        {
                                            theApp.ButtonBackgroundColor = CColors.ButtonNormalBackground;
                                        }

                                        // The same comparison sets the item state: a newer
                                        // repository version marks it as having an update, and an
                                        // equal or older one marks it installed.
                                        if (SemVersion.CompareSortOrder(SemVersion.Parse(appItem.ActiveVersion.VersionCode, SemVersionStyles.OptionalMinorPatch), SemVersion.Parse(theApp.VersionCode, SemVersionStyles.OptionalMinorPatch)) > 0)
                                        {
                                            appItem.InstallState = Globals.ITEM_INSTALL_STATE_HASUPDATE;
                                        }
                                        else
                                        {
                                            appItem.InstallState = Globals.ITEM_INSTALL_STATE_INSTALLED;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Reached after a successful install whether or not the device was found
                // connected, so installed is true even when the lists were not updated.
                installed = true;
                return;
            }

            //Install obb
            if (Path.GetExtension(path).ToLower() == Globals.OBB_FILE_EXTENSION)
            {
                // Matches a prefix of letters or digits, a dot, digits and a dot; for
                // "main.12.com.example.game" the prefix is "main.12." and the remainder
                // "com.example.game" becomes the target folder.
                var regex = new Regex(@"^[a-zA-Z0-9]+\.[0-9]+\.");
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
                var match = regex.Match(fileNameWithoutExtension);
                if (match.Success)
                {
                    var prefix = match.Value;
                    var folderName = fileNameWithoutExtension.Substring(prefix.Length);
                    // When the folder name, lowercased, contains this package id constant
                    // anywhere, the folder becomes exactly that constant.
                    if (folderName.ToLower().Contains(Globals.ONWARD_PACKAGE_ID)) //Special check for sideloader
                    {
                        folderName = Globals.ONWARD_PACKAGE_ID;
                    }
                    var filename = Path.GetFileName(path);
                    DisplayMessage($"正在安装{filename}", true);
                    AdbHelper.InstallObb(path, folderName, filename);
                    installed = true;
                }
                else
                {
                    var filename = Path.GetFileName(path);
                    // Without the naming prefix the target folder comes from the name of the
                    // folder holding the file.
                    var packageName = new DirectoryInfo(Path.GetDirectoryName(path)).Name;
                    // Requires dot-separated segments that each start with a letter and hold
                    // letters, digits or underscores, with at least one dot; "com.example.game"
                    // passes, while "Downloads" or "1app.x" fail.
                    var packageNameRegex = new Regex(@"^([A-Za-z]{1}[A-Za-z\d_]*\.)+[A-Za-z][A-Za-z\d_]*$");
                    if (packageNameRegex.Match(packageName).Success)
                    {
                        DisplayMessage($"正在安装{filename}", true);
                        AdbHelper.InstallObb(path, packageName, filename);
                        installed = true;
                    }
                    else
                    {
                        DisplayMessage($"无法安装{filename}，obb文件名格式为【字母序列.数字序列.包名.obb】", false);
                        await Task.Delay(2000);
                    }
                }
            }
            else
            {
                // Files with any other extension are still pushed as obb data when their
                // containing folder looks like a package name, so whole obb folders can be
                // installed as they are.
                var filename = Path.GetFileName(path);
                var packageName = new DirectoryInfo(Path.GetDirectoryName(path)).Name;
                var regex = new Regex(@"^([A-Za-z]{1}[A-Za-z\d_]*\.)+[A-Za-z][A-Za-z\d_]*$");
                if (regex.Match(packageName).Success)
                {
                    DisplayMessage($"正在安装{filename}", true);
                    AdbHelper.InstallObb(path, packageName, filename);
                    installed = true;
                }
                else
                {
                    DisplayMessage($"无法安装{filename}，文件扩展名必须为{Globals.APK_FILE_EXTENSION}或{Globals.OBB_FILE_EXTENSION}！", false);
                    await Task.Delay(2000);
                }
            }
        }

        /// <summary>
        /// Returns true for a folder, false for a file, and null when the path exists as neither.
        /// </summary>
        private bool? IsDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                return true;
            }
            if (System.IO.File.Exists(path))
            {
                return false;
            }
            return null;
        }

        private async void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Set first so the task, if it finishes while this handler waits, does not try to set
            // a dialog result.
            isClosing = true;
            if (task != null)
            {
                // Guards against a second Closing event cancelling and disposing cts again.
                if (!cts.IsCancellationRequested)
                {
                    cts.Cancel();
                    try
                    {
                        // Waits for the current file to finish; the cancellation exception and any
                        // install failure are swallowed here so closing is not interrupted.
                        await task;
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        cts.Dispose();
                    }
                }
            }
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ArrangeLayout();
        }

        private void ArrangeLayout()
        {
            // Centres on the parent using its Left and Width; for example a parent at Left 100 and
            // Width 800 with this window 400 wide gives Left 300.
            Left = parent.Left + (parent.Width - ActualWidth) / 2;
            Top = parent.Top + (parent.Height - ActualHeight) / 2;
        }
    }
}

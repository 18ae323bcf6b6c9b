/*
 * Uploads app packages, videos and images to object storage through CosManager, and mirrors
 * progress and outcome onto model items and WPF controls. Each upload builds a task with a
 * progress delegate, then awaits CosManager's AdvancedUploadAsync with a success delegate and a
 * failure delegate. The APK and OBB methods only forward to UploadAppFileAsync, and the three
 * image methods only forward to UploadImageAsync. Progress is shown as a truncated whole percent,
 * and most UI work in the callbacks goes through the application dispatcher. App-file tasks are
 * kept by storage path in a dictionary on the single lazily created instance.
 */
using COSXML.Callback;
using COSXML.Transfer;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using zenlavio.Constants;
using zenlavio.Cos;
using zenlavio.Model;
using zenlavio.Utility;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace zenlavio.Controller
{
    public class UploadController
    {
        /// <summary>
        /// Backing field for GetInstance; the first call creates the controller and every later
        /// call returns that same object.
        /// </summary>
        public static UploadController instance;
        /// <summary>
        /// Holds app-file upload tasks keyed by storage path. Because Add is used, starting an
        /// upload whose CosPath is already a key throws ArgumentException before the upload begins.
        /// </summary>
        public Dictionary<string, COSXMLUploadTask> UploadAppFileTaskDictionary = new Dictionary<string, COSXMLUploadTask>();

        public static UploadController GetInstance()
        {
            if (instance == null)
            {
                instance = new UploadController();
            }
            return instance;
        }

        /// <summary>
        /// Creates the task with a progress delegate that runs on the dispatcher and records it
        /// under item.CosPath. It then awaits the upload, passing successCallback and failCallback
        /// through as the completion delegates.
        /// </summary>
        public async Task UploadAppFileAsync(UploadItem item, string file, Action successCallback, Action failCallback)
        {
            COSXMLUploadTask uploadTask = CosManager.GetInstance().CreateUploadTask("raltetia", item.CosPath, file, delegate (long completed, long total)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    // Example: 512 of 2048 bytes gives 25.0. Truncating instead of rounding means
                    // 99.9 shows as 99, so 100 appears only once completed equals total.
                    double percentage = completed * 100.0 / total;
                    item.UploadProgress = int.Parse(Math.Truncate(percentage).ToString());
                    // GetFriendlyFormat returns a pair whose two parts are joined, number then
                    // unit, into the size text.
                    var formatCompleted = ByteFormatter.GetFriendlyFormat(completed);
                    item.UploadedSize = formatCompleted.Item1 + formatCompleted.Item2;
                });
            });
            UploadAppFileTaskDictionary.Add(item.CosPath, uploadTask);
            await CosManager.GetInstance().AdvancedUploadAsync(uploadTask, delegate
            {
                successCallback();
            }, delegate
            {
                failCallback();
            });
        }

        /// <summary>
        /// APK and OBB uploads take the same path as any app file; the separate entry points only
        /// name the file kind.
        /// </summary>
        public async Task UploadApkFileAsync(UploadItem item, string file, Action successCallback, Action failCallback)
        {
            await UploadAppFileAsync(item, file, successCallback, failCallback);
        }

        public async Task UploadObbFileAsync(UploadItem item, string file, Action successCallback, Action failCallback)
        {
            await UploadAppFileAsync(item, file, successCallback, failCallback);
        }

        /// <summary>
        /// The task is stored on CosManager as UploadVideoTask and then read back from there, so
        /// SetUploadVideoTask has to run before AdvancedUploadAsync uses it.
        /// </summary>
        public async Task UploadVideoFileAsync(UploadItem item, string file, VideoItem videoItem)
        {
            CosManager.GetInstance().SetUploadVideoTask("raltetia", item.CosPath, file, delegate (long completed, long total)
            {
                // Computes the same truncated percentage as for app files, but sets it directly
                // from the progress delegate rather than through the dispatcher.
                double percentage = completed * 100.0 / total;
                item.UploadProgress = int.Parse(Math.Truncate(percentage).ToString());
                var formatCompleted = ByteFormatter.GetFriendlyFormat(completed);
                item.UploadedSize = formatCompleted.Item1 + formatCompleted.Item2;
            });
            await CosManager.GetInstance().AdvancedUploadAsync(CosManager.GetInstance().UploadVideoTask, delegate
            {
                item.UploadState = Globals.ITEM_UPLOAD_STATE_UPLOADED;
                // The stored file URI is the storage path with a leading slash, e.g. a CosPath of
                // a/b.mp4 becomes /a/b.mp4. The size is copied from the upload item.
                videoItem.FileUri = "/" + item.CosPath;
                videoItem.Size = item.FileSize;
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new VSMessageBox(App.ActiveWindow, "添加视频", "已成功添加视频文件！", false).ShowDialog();
                });
            }, async delegate
            {
                item.UploadState = Globals.ITEM_UPLOAD_STATE_FAILED;
                // On failure, marks the item failed, then hands TaskHelper.DelayedRunAsync the
                // restore of VideoUploadItem from TempItem together with 2000, and awaits that
                // before showing the error box.
                await TaskHelper.DelayedRunAsync(delegate
                {
                    videoItem.VideoUploadItem = videoItem.TempItem;
                }, 2000);
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new VSMessageBox(App.ActiveWindow, "错误", "无法添加视频文件！", false).ShowDialog();
                });
            });
        }

        /// <summary>
        /// When isLogo is true, uses the Logo/LogoUri pair on any DownloadableItem. Otherwise uses
        /// the Icon pair, so item must be an AppItem, since the as-cast gives null for other types.
        /// </summary>
        public async Task UploadImageAsync(DownloadableItem item, bool isLogo, string file, ProgressBar progressBar, TextBlock textblock, VSMessageBox successMessageBox, VSMessageBox failMessageBox)
        {
            // The current URI and image are saved before being cleared so the failure delegate can
            // put them back.
            string imageUri = isLogo ? item.LogoUri : (item as AppItem).IconUri;
            BitmapSource image = isLogo ? item.Logo : (item as AppItem).Icon;
            if (isLogo)
            {
                item.LogoUri = null;
                item.Logo = null;
            }
            else
            {
                (item as AppItem).IconUri = null;
                (item as AppItem).Icon = null;
            }
            Application.Current.Dispatcher.Invoke(delegate
            {
                progressBar.Visibility = Visibility.Visible;
                progressBar.Value = 0.0;
            });
            // Each upload gets a fresh name: folder, a 32-hex-digit GUID with no dashes, then the
            // extension constant, e.g. logo/ + 32 hex digits + Globals.JPG_FILE_EXTENSION. Icons
            // use the JPEG constant.
            string cosPath = (isLogo ? "logo/" : "icon/") + Guid.NewGuid().ToString("N") + (isLogo ? Globals.JPG_FILE_EXTENSION : Globals.JPEG_FILE_EXTENSION);
            await CosManager.GetInstance().AdvancedUploadAsync(CosManager.GetInstance().CreateUploadTask("raltetia", cosPath, file, delegate (long completed, long total)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    double percentage = completed * 100.0 / total;
                    // The bar gets the truncated percent, so its value stays within 0 to 100 as
                    // long as completed does not exceed total.
                    progressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
                });
            }), delegate
            {
                if (isLogo)
                {
                    // On success, the new URI is the storage path with a leading slash, and the
                    // image is loaded from the local file rather than downloaded back.
                    item.LogoUri = "/" + cosPath;
                    item.Logo = new BitmapImage(new Uri(file));
                }
                else
                {
                    (item as AppItem).IconUri = "/" + cosPath;
                    (item as AppItem).Icon = new BitmapImage(new Uri(file));
                }
                Application.Current.Dispatcher.Invoke(delegate
                {
                    progressBar.Visibility = Visibility.Hidden;
                    textblock.Visibility = Visibility.Visible;
                    successMessageBox.ShowDialog();
                });
            }, delegate
            {
                // On failure, restores the values saved at the start, so the item looks as it did
                // before the attempt.
                if (isLogo)
                {
                    item.LogoUri = imageUri;
                    item.Logo = image;
                }
                else
                {
                    (item as AppItem).IconUri = imageUri;
                    (item as AppItem).Icon = image;
                }
                Application.Current.Dispatcher.Invoke(delegate
                {
                    progressBar.Visibility = Visibility.Hidden;
                    failMessageBox.ShowDialog();
                });
            });
        }

        /// <summary>
        /// The logo, icon and video-logo methods differ only in the isLogo flag and the captions of
        /// the two message boxes they build up front.
        /// </summary>
        public async Task UploadAppLogoAsync(AppItem item, string file, ProgressBar progressBar, TextBlock textblock)
        {
            await UploadImageAsync(item, isLogo: true, file, progressBar, textblock, new VSMessageBox(App.ActiveWindow, "添加应用Logo", "已成功添加应用Logo！", closeButtonOnly: false), new VSMessageBox(App.ActiveWindow, "错误", "添加应用Logo失败！", closeButtonOnly: false));
        }

        public async Task UploadAppIconAsync(AppItem item, string file, ProgressBar progressBar, TextBlock textblock)
        {
            await UploadImageAsync(item, isLogo: false, file, progressBar, textblock, new VSMessageBox(App.ActiveWindow, "添加应用图标", "已成功添加应用图标！", closeButtonOnly: false), new VSMessageBox(App.ActiveWindow, "错误", "添加应用图标失败！", closeButtonOnly: false));
        }

        public async Task UploadVideoLogoAsync(VideoItem item, string file, ProgressBar progressBar, TextBlock textblock)
        {
            await UploadImageAsync(item, isLogo: true, file, progressBar, textblock, new VSMessageBox(App.ActiveWindow, "添加视频Logo", "已成功添加视频Logo！", closeButtonOnly: false), new VSMessageBox(App.ActiveWindow, "错误", "添加视频Logo失败！", closeButtonOnly: false));
        }
    }
}

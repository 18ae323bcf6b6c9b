using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using zenlavio.Collection;
using zenlavio.Controller;
using zenlavio.Model;
using zenlavio.Utility;
using static zenlavio.Constants.Globals;
using static zenlavio.Model.AppItem;

namespace zenlavio
{
    /// <summary>
    /// Publishing by the signed-in user: an app with its logo, icon, versions and OBB files, kept
    /// as a draft on this computer, and a video with its logo and file.
    /// </summary>
    public partial class PublishWindow
    {
        private AppItem appItem;
        private VideoItem videoItem;

        public PublishWindow()
        {
            InitializeComponent();
            // The folder must exist before ShowDrafts lists it, or Directory.GetFiles throws.
            // CreateDirectory does nothing when it already exists.
            Directory.CreateDirectory(PUBLISH_ITEMS_FOLDER_ABSOLUTE_PATH);
            ShowDrafts();
            NewApp();
            NewVideo();
        }

        private static string UserId
        {
            // Null when no user is signed in.
            get { return UserController.GetInstance().User?.Id; }
        }

        private void ShowMessage(string title, string message)
        {
            new VSMessageBox(this, title, message, false).ShowDialog();
        }

        private string[] ChooseFiles(string filter, bool multiselect)
        {
            CenterFileDialogHelper.CenterFileDialog(this);
            OpenFileDialog dialog = new OpenFileDialog() { Filter = filter, Multiselect = multiselect };
            // Null when the dialog is cancelled, and every caller checks for that.
            return dialog.ShowDialog(this) == true ? dialog.FileNames : null;
        }

        private static UploadItem NewUploadItem(string file, string cosPath)
        {
            // A new upload starts at zero bytes sent, in the uploading state.
            return new UploadItem(Path.GetFileName(file), ByteFormatter.GetFriendlySize(new FileInfo(file).Length), cosPath, 0, "0B", ITEM_UPLOAD_STATE_UPLOADING, false);
        }

        private static string GetReviewText(string status)
        {
            if (status == ITEM_REVIEW_STATE_PENDING) return ITEM_REVIEW_TEXT_PENDING;
            if (status == ITEM_REVIEW_STATE_REVIEWING) return ITEM_REVIEW_TEXT_REVIEWING;
            if (status == ITEM_REVIEW_STATE_REFUSED) return ITEM_REVIEW_TEXT_REFUSED;
            if (status == ITEM_REVIEW_STATE_APPROVED) return ITEM_REVIEW_TEXT_APPROVED;
            if (status == ITEM_REVIEW_STATE_BANNED) return ITEM_REVIEW_TEXT_BANNED;
            // Null or any unlisted status reads as unknown.
            return ITEM_REVIEW_TEXT_UNKNOWN;
        }

        private static string GetDraftPath(string name)
        {
            return Path.Combine(PUBLISH_ITEMS_FOLDER_ABSOLUTE_PATH, name + LOCAL_APP_PUBLISH_ITEM_EXTENSION);
        }

        private void ShowDrafts()
        {
            // Lists only files with the draft extension, by exact comparison, and shows their
            // names without it. GetDraftPath turns such a name back into the path.
            comboBoxDrafts.ItemsSource = Directory.GetFiles(PUBLISH_ITEMS_FOLDER_ABSOLUTE_PATH)
                .Where(file => Path.GetExtension(file) == LOCAL_APP_PUBLISH_ITEM_EXTENSION)
                .Select(Path.GetFileNameWithoutExtension).ToList();
        }

        private void NewApp()
        {
            // A new app has no id until it is submitted. It starts pending, with the first type
            // and source and no versions.
            SetApp(new AppItem(null, "", "", "", DataSource.AppTypeNames[0], DataSource.AppSourceNames[0], 0, null, null, null, null, ITEM_REVIEW_STATE_PENDING, UserId, null, null, null, new List<VersionItem>(), new SortedObservableCollection<string>(), new Dictionary<string, List<UploadItem>>()));
        }

        private void SetApp(AppItem item)
        {
            appItem = item;
            // Sorted descending so that index 0 selects the first name in that order.
            item.VersionNames.SortDescending();
            panelApp.DataContext = item;
            textBlockAppLogo.Visibility = textBlockAppIcon.Visibility = Visibility.Hidden;
            comboBoxVersions.SelectedIndex = 0;
            textBlockAppReview.Text = GetReviewText(item.Status);
        }

        private void ButtonNewApp_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection lets a later pick of the same draft raise SelectionChanged
            // again.
            comboBoxDrafts.SelectedItem = null;
            NewApp();
        }

        private void ComboBoxDrafts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection loads nothing.
            if (comboBoxDrafts.SelectedItem is not string name) return;
            LocalAppDataStructure data = JsonConvert.DeserializeObject<LocalAppDataStructure>(File.ReadAllText(GetDraftPath(name)));
            // The loaded draft replaces the current app, so unsaved edits to it are dropped.
            SetApp(AppHelper.GetLocalAppItem(data, name));
        }

        private void ButtonSaveDraft_Click(object sender, RoutedEventArgs e)
        {
            if (SaveDraft(appItem))
                ShowMessage("保存草稿", "已保存草稿！");
        }

        /// <summary>
        /// The draft is named after the package.
        /// </summary>
        private bool SaveDraft(AppItem item)
        {
            // The draft file is named after the package, so there is no file to write without one.
            if (string.IsNullOrWhiteSpace(item.PackageId))
            {
                ShowMessage("保存草稿", "请先填写包名或添加APK！");
                return false;
            }
            // Overwrites any draft with the same package id.
            File.WriteAllText(GetDraftPath(item.PackageId), JsonConvert.SerializeObject(AppHelper.GetLocalAppData(item)));
            // The list is reloaded only when a new draft name appears.
            if (!((List<string>)comboBoxDrafts.ItemsSource).Contains(item.PackageId))
                ShowDrafts();
            return true;
        }

        private async void ButtonAppLogo_Click(object sender, RoutedEventArgs e)
        {
            string[] files = ChooseFiles("图片|*.jpg;*.jpeg;*.png", false);
            if (files != null)
                await UploadController.GetInstance().UploadAppLogoAsync(appItem, files[0], progressBarAppLogo, textBlockAppLogo);
        }

        private async void ButtonAppIcon_Click(object sender, RoutedEventArgs e)
        {
            string[] files = ChooseFiles("图片|*.jpg;*.jpeg;*.png", false);
            if (files != null)
                await UploadController.GetInstance().UploadAppIconAsync(appItem, files[0], progressBarAppIcon, textBlockAppIcon);
        }

        private VersionItem SelectedVersion
        {
            // Null when nothing is selected or no version has that name.
            get { return appItem.Versions.FirstOrDefault(version => version.VersionName == (string)comboBoxVersions.SelectedItem); }
        }

        private void ComboBoxVersions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every version name needs a list in UploadItemsDictionary, or this indexer throws
            // KeyNotFoundException.
            listBoxUploadItems.ItemsSource = comboBoxVersions.SelectedItem == null ? null : appItem.UploadItemsDictionary[(string)comboBoxVersions.SelectedItem];
        }

        /// <summary>
        /// A new version from an APK: its package and version come from the APK. The first
        /// version is the active one. A published app gets the version once the APK is stored.
        /// </summary>
        private async void ButtonAddApk_Click(object sender, RoutedEventArgs e)
        {
            string[] files = ChooseFiles("APK|*" + APK_FILE_EXTENSION, false);
            if (files == null) return;
            string file = files[0];
            string packageId = PackageHelper.GetPackageId(file);
            string versionCode = PackageHelper.GetApkValue(file, "versionCode");
            string versionName = PackageHelper.GetApkValue(file, "versionName");
            // Captured so the upload callback changes this app even if another app is opened
            // meanwhile.
            AppItem item = appItem;
            // If aapt yields any one of the three values as null, the APK is rejected.
            if (packageId == null || versionCode == null || versionName == null)
            {
                ShowMessage("错误", "无法读取APK的包名和版本！");
                return;
            }
            // A blank package accepts any APK. Otherwise the APK's package must match.
            if (!string.IsNullOrWhiteSpace(item.PackageId) && item.PackageId != packageId)
            {
                ShowMessage("错误", "APK的包名与应用的包名不同！");
                return;
            }
            // Version names must be unique because they key UploadItemsDictionary.
            if (item.VersionNames.Contains(versionName))
            {
                ShowMessage("错误", "该版本已存在！");
                return;
            }

            item.PackageId = packageId;
            UploadItem uploadItem = NewUploadItem(file, CosHelper.GetApkCosPath(versionName, Path.GetFileName(file)));
            // Only the first version is created active. The stored path is the COS path with a
            // leading "/".
            VersionItem version = new VersionItem(versionCode, versionName, null, uploadItem.FileSize, "/" + uploadItem.CosPath, new List<ExpansionItem>(), DateTime.UtcNow.ToString("o"), item.Versions.Count == 0);
            item.Versions.Add(version);
            if (version.IsActive)
                item.ActiveVersion = version;
            // Registered before the version is selected, so ComboBoxVersions_SelectionChanged
            // finds its list.
            item.UploadItemsDictionary.Add(versionName, new List<UploadItem>() { uploadItem });
            item.VersionNames.Add(versionName);
            item.VersionNames.SortDescending();
            comboBoxVersions.SelectedItem = versionName;

            await UploadController.GetInstance().UploadApkFileAsync(uploadItem, file, () =>
            {
                uploadItem.UploadState = ITEM_UPLOAD_STATE_UPLOADED;
                // An app without an id keeps the version locally until it is submitted.
                if (item.Id != null && !AppController.GetInstance().AddVersion(version, item.Id))
                    ShowMessage("错误", "无法添加版本到已发布的应用！");
            }, () => uploadItem.UploadState = ITEM_UPLOAD_STATE_FAILED);
        }

        /// <summary>
        /// OBB files of the selected version. A published app gets those that were stored: one
        /// with AddExpansion, several with BatchAddExpansions.
        /// </summary>
        private async void ButtonAddObb_Click(object sender, RoutedEventArgs e)
        {
            // OBB files belong to a version, so an APK must be added first.
            VersionItem version = SelectedVersion;
            if (version == null)
            {
                ShowMessage("错误", "请先添加APK！");
                return;
            }
            string[] files = ChooseFiles("OBB|*" + OBB_FILE_EXTENSION, true);
            if (files == null) return;

            AppItem item = appItem;
            // Collects only the OBB files that finished uploading, which are the ones the server
            // is told about.
            List<ExpansionItem> stored = new List<ExpansionItem>();
            List<Task> uploads = new List<Task>();
            foreach (string file in files)
            {
                UploadItem uploadItem = NewUploadItem(file, CosHelper.GetObbCosPath(version.VersionName, Path.GetFileName(file)));
                ExpansionItem expansion = new ExpansionItem(uploadItem.FileName, uploadItem.FileSize, "/" + uploadItem.CosPath);
                // Shown at once as uploading. A failed upload stays listed with the failed state.
                item.UploadItemsDictionary[version.VersionName].Add(uploadItem);
                uploads.Add(UploadController.GetInstance().UploadObbFileAsync(uploadItem, file, () =>
                {
                    uploadItem.UploadState = ITEM_UPLOAD_STATE_UPLOADED;
                    version.Expansions.Add(expansion);
                    stored.Add(expansion);
                }, () => uploadItem.UploadState = ITEM_UPLOAD_STATE_FAILED));
            }
            // The list is a plain List with no change notification, so the view must be refreshed
            // by hand.
            listBoxUploadItems.Items.Refresh();
            // Waits for every upload, so a published app gets one server call covering all stored
            // files.
            await Task.WhenAll(uploads);

            // Skipped for an app without an id, or when every upload failed.
            if (item.Id == null || stored.Count == 0) return;
            bool added = stored.Count == 1
                ? AppController.GetInstance().AddExpansion(stored[0], item.Id, version.VersionCode)
                : AppController.GetInstance().BatchAddExpansions(stored, item.Id, version.VersionCode);
            if (!added)
                ShowMessage("错误", "无法添加OBB到已发布的应用！");
        }

        private void ButtonDeleteObb_Click(object sender, RoutedEventArgs e)
        {
            VersionItem version = SelectedVersion;
            // Only OBB items can be deleted, matched by extension regardless of case. The
            // version's APK item is refused.
            if (version == null || listBoxUploadItems.SelectedItem is not UploadItem uploadItem || !uploadItem.FileName.EndsWith(OBB_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                ShowMessage("删除OBB", "请先选择一个OBB文件！");
                return;
            }
            // For a published app the server delete runs first. If it fails, local state is left
            // as it was.
            if (appItem.Id != null && !AppController.GetInstance().DeleteExpansion(appItem.Id, version.VersionCode, uploadItem.FileName))
            {
                ShowMessage("错误", "无法从已发布的应用删除OBB！");
                return;
            }
            // Removes every expansion with that file name.
            version.Expansions.RemoveAll(expansion => expansion.Name == uploadItem.FileName);
            appItem.UploadItemsDictionary[version.VersionName].Remove(uploadItem);
            listBoxUploadItems.Items.Refresh();
        }

        private void ButtonActivateVersion_Click(object sender, RoutedEventArgs e)
        {
            VersionItem selected = SelectedVersion;
            if (selected == null) return;
            // Exactly one version ends up active.
            foreach (VersionItem version in appItem.Versions)
                version.IsActive = version == selected;
            appItem.ActiveVersion = selected;
            // All stops at the first failed update, so later versions are not sent. The local
            // activation stays either way.
            if (appItem.Id != null && !appItem.Versions.All(version => AppController.GetInstance().UpdateVersion(version, appItem.Id, version.VersionCode)))
                ShowMessage("错误", "无法更新已发布应用的版本！");
        }

        /// <summary>
        /// Adds a new app, or replaces a published one, for review; the draft keeps the id.
        /// </summary>
        private void ButtonSubmitApp_Click(object sender, RoutedEventArgs e)
        {
            AppItem item = appItem;
            if (item.ActiveVersion == null || item.LogoUri == null || item.IconUri == null || string.IsNullOrWhiteSpace(item.Name) || string.IsNullOrWhiteSpace(item.ChineseName))
            {
                ShowMessage("提交", "请填写名称，并上传Logo、图标和APK！");
                return;
            }
            // Every file must be uploaded. A failed upload blocks submission until it is removed
            // or replaced.
            if (item.UploadItemsDictionary.Values.SelectMany(uploadItems => uploadItems).Any(uploadItem => uploadItem.UploadState != ITEM_UPLOAD_STATE_UPLOADED))
            {
                ShowMessage("提交", "还有文件没有上传完成！");
                return;
            }

            // Restored if the submission fails, so the app does not appear to be under review.
            string status = item.Status;
            item.Uploader = UserId;
            item.Status = ITEM_REVIEW_STATE_REVIEWING;
            bool submitted;
            if (item.Id == null)
            {
                string id = AppController.GetInstance().AddApp(item);
                // AddApp returns either the new id or RESPONSE_STATUS_ERROR.
                submitted = id != RESPONSE_STATUS_ERROR;
                if (submitted)
                    item.Id = id;
            }
            else
                submitted = AppController.GetInstance().UpdateFullApp(item);

            if (!submitted)
            {
                item.Status = status;
                ShowMessage("错误", "提交应用失败！");
                return;
            }
            // Saved after the id is set, so a reopened draft updates the published app instead of
            // adding a new one.
            SaveDraft(item);
            textBlockAppReview.Text = GetReviewText(item.Status);
            ShowMessage("提交", "已提交应用，等待审核！");
        }

        private void ButtonUpdateAppMetaData_Click(object sender, RoutedEventArgs e)
        {
            if (appItem.Id == null)
                ShowMessage("更新应用信息", "应用还没有提交！");
            else
                ShowMessage("更新应用信息", AppController.GetInstance().UpdateAppMetaData(appItem) ? "已更新应用信息！" : "更新应用信息失败！");
        }

        private async void ButtonAppReview_Click(object sender, RoutedEventArgs e)
        {
            // Captured so the result goes to the app that asked, even if another app is opened
            // meanwhile.
            AppItem item = appItem;
            if (item.Id == null)
            {
                textBlockAppReview.Text = GetReviewText(item.Status);
                return;
            }
            // Shows unknown while the fetch runs off the UI thread.
            textBlockAppReview.Text = ITEM_REVIEW_TEXT_UNKNOWN;
            AppItem published = await Task.Run(() => AppController.GetInstance().GetApp(item.Id));
            if (published != null)
                item.Status = published.Status;
            // A failed fetch returns null and shows unknown, and the local status is left
            // unchanged.
            textBlockAppReview.Text = GetReviewText(published?.Status);
        }

        private void NewVideo()
        {
            // Like a new app: no id, pending, with the first entry of each list.
            videoItem = new VideoItem(null, "", DataSource.VideoResolutionNames[0], DataSource.VideoCodecNames[0], DataSource.VideoFrameRateNames[0], DataSource.VideoTypeNames[0], DataSource.VideoFormatNames[0], null, 0, null, null, null, ITEM_REVIEW_STATE_PENDING, UserId, null, null);
            panelVideo.DataContext = videoItem;
            textBlockVideoLogo.Visibility = Visibility.Hidden;
            textBlockVideoReview.Text = GetReviewText(videoItem.Status);
        }

        private void ButtonNewVideo_Click(object sender, RoutedEventArgs e)
        {
            NewVideo();
        }

        private async void ButtonVideoLogo_Click(object sender, RoutedEventArgs e)
        {
            string[] files = ChooseFiles("图片|*.jpg;*.jpeg;*.png", false);
            if (files != null)
                await UploadController.GetInstance().UploadVideoLogoAsync(videoItem, files[0], progressBarVideoLogo, textBlockVideoLogo);
        }

        /// <summary>
        /// The upload it replaces is kept as TempItem, and comes back if this one fails.
        /// </summary>
        private async void ButtonVideoFile_Click(object sender, RoutedEventArgs e)
        {
            string[] files = ChooseFiles("视频|" + string.Join(";", VIDEO_FILE_EXTENSIONS.Select(extension => "*" + extension)), false);
            if (files == null) return;
            VideoItem item = videoItem;
            item.TempItem = item.VideoUploadItem;
            item.VideoUploadItem = NewUploadItem(files[0], CosHelper.GetVideoCosPath(Path.GetFileName(files[0])));
            await UploadController.GetInstance().UploadVideoFileAsync(item.VideoUploadItem, files[0], item);
        }

        private void ButtonSubmitVideo_Click(object sender, RoutedEventArgs e)
        {
            VideoItem item = videoItem;
            // A missing video upload fails this check through the null-conditional.
            if (string.IsNullOrWhiteSpace(item.Name) || item.LogoUri == null || item.VideoUploadItem?.UploadState != ITEM_UPLOAD_STATE_UPLOADED)
            {
                ShowMessage("提交", "请填写名称，并上传Logo和视频文件！");
                return;
            }

            // Restored if the submission fails. Videos keep no local draft.
            string status = item.Status;
            item.Uploader = UserId;
            item.Status = ITEM_REVIEW_STATE_REVIEWING;
            bool submitted;
            if (item.Id == null)
            {
                string id = VideoController.GetInstance().AddVideo(item);
                submitted = id != RESPONSE_STATUS_ERROR;
                if (submitted)
                    item.Id = id;
            }
            else
                submitted = VideoController.GetInstance().UpdateVideo(item);

            if (!submitted)
            {
                item.Status = status;
                ShowMessage("错误", "提交视频失败！");
                return;
            }
            textBlockVideoReview.Text = GetReviewText(item.Status);
            ShowMessage("提交", "已提交视频，等待审核！");
        }

        private async void ButtonVideoReview_Click(object sender, RoutedEventArgs e)
        {
            VideoItem item = videoItem;
            if (item.Id == null)
            {
                textBlockVideoReview.Text = GetReviewText(item.Status);
                return;
            }
            textBlockVideoReview.Text = ITEM_REVIEW_TEXT_UNKNOWN;
            VideoItem published = await Task.Run(() => VideoController.GetInstance().GetVideo(item.Id));
            if (published != null)
                item.Status = published.Status;
            textBlockVideoReview.Text = GetReviewText(published?.Status);
        }
    }
}

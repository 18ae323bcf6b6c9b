/*
 * Models one catalogue app for binding and downloading. The constructor copies every field,
 * including version data the caller has already built. Some properties go through the base Set and
 * the rest are plain. The two nested classes are serialized forms: AppDataStructure is the API
 * server's shape, with versions as raw data, and LocalAppDataStructure adds version names and
 * per-version upload data for a saved draft.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using zenlavio.Collection;

namespace zenlavio.Model
{
    public class AppItem : DownloadableItem
    {
        public AppItem(string id, string packageId, string name, string chineseName, string type, string source, int downloads, string logoUri, BitmapSource logo, string iconUri, BitmapSource icon, string status, string uploader, string updateDate, string creationDate, VersionItem activeVersion, List<VersionItem> versions, SortedObservableCollection<string> versionNames, Dictionary<string, List<UploadItem>> uploadItemsDictionary)
        {
            Id = id;
            PackageId = packageId;
            Name = name;
            ChineseName = chineseName;
            AppType = type;
            Source = source;
            Downloads = downloads;
            LogoUri = logoUri;
            Logo = logo;
            IconUri = iconUri;
            Icon = icon;
            Status = status;
            Uploader = uploader;
            UpdateDate = updateDate;
            CreationDate = creationDate;
            ActiveVersion = activeVersion;
            Versions = versions;
            VersionNames = versionNames;
            UploadItemsDictionary = uploadItemsDictionary;
        }

        /// <summary>
        /// Only PackageId, IconUri, Icon and ActiveVersion go through Set; the plain
        /// auto-properties such as Name or Versions raise nothing when changed.
        /// </summary>
        public string PackageId { get => packageId; set => Set(ref packageId, value); }
        private string packageId;

        public string Name { get; set; }
        public string ChineseName { get; set; }
        public string AppType { get; set; }
        public string Source { get; set; }

        public string IconUri { get => iconUri; set => Set(ref iconUri, value); }
        private string iconUri;

        public BitmapSource Icon { get => icon; set => Set(ref icon, value); }
        private BitmapSource icon;

        public string Status { get; set; }
        public string Uploader { get; set; }
        public string UpdateDate { get; set; }
        public string CreationDate { get; set; }

        public VersionItem ActiveVersion { get => activeVersion; set => Set(ref activeVersion, value); }
        private VersionItem activeVersion;

        /// <summary>
        /// MainWindow.StartDownload overwrites Versions, ActiveVersion and UpdateDate together from
        /// a newer catalogue copy before downloading.
        /// </summary>
        public List<VersionItem> Versions { get; set; }
        public SortedObservableCollection<string> VersionNames { get; set; }
        /// <summary>
        /// Maps a version name to its uploads, the live counterpart of the draft's
        /// UploadDataDictionary.
        /// </summary>
        public Dictionary<string, List<UploadItem>> UploadItemsDictionary { get; set; }

        /// <summary>
        /// An app as the API server sends and takes it.
        /// </summary>
        public class AppDataStructure
        {
            /// <summary>
            /// Field names such as _id follow the server's JSON, so renaming one changes what is
            /// written and sent.
            /// </summary>
            public string _id;
            public string packageId;
            public string name;
            public string chineseName;
            public string type;
            public string source;
            public int downloads;
            public string logoUri;
            public string iconUri;
            public string status;
            public string uploader;
            public string updateDate;
            public string creationDate;
            /// <summary>
            /// Versions arrive here as raw version data rather than VersionItem objects; turning
            /// them into the AppItem's lists happens wherever the AppItem is built.
            /// </summary>
            public VersionItem.VersionDataStructure[] versions;
        }

        /// <summary>
        /// A publish draft saved on this computer: the app, its version names and the uploads of
        /// each version.
        /// </summary>
        public class LocalAppDataStructure : AppDataStructure
        {
            /// <summary>
            /// Kept as a plain array and as UploadItem's own serialized form, in contrast to the
            /// live SortedObservableCollection and UploadItem lists on AppItem.
            /// </summary>
            public string[] VersionNames;
            public Dictionary<string, List<UploadItem.UploadDataStructure>> UploadDataDictionary;
        }
    }
}

/*
 * Converts app records between three forms: server data structures, locally stored structures with
 * per-version upload records, and the AppItem view model. GetAppItem and GetLocalAppItem both
 * rebuild the version and expansion lists, pick the active version and can load logo and icon
 * images through ImageHelper; GetLocalAppData goes the other way and flattens an AppItem for
 * storage. The local forms key their upload lists by version name, so each version name must have
 * exactly one entry there.
 */
using zenlavio.Collection;
using zenlavio.Constants;
using zenlavio.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using static zenlavio.Model.AppItem;
using static zenlavio.Model.ExpansionItem;
using static zenlavio.Model.UploadItem;
using static zenlavio.Model.VersionItem;

namespace zenlavio.Utility {
    public class AppHelper {
        /// <summary>
        /// 从 AppDataStructure 创建一个新项目
        /// </summary>
        public static AppItem GetAppItem(AppDataStructure data, bool requireIcon = false, bool requireOverrideImage = true, bool initImage = true) {
            BitmapSource logoImage = null;
            BitmapSource iconImage = null;

            if (initImage) {
                logoImage = ImageHelper.GetImage(data.logoUri, data._id, Globals.DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, true, requireOverrideImage);
                iconImage = requireIcon ? ImageHelper.GetImage(data.iconUri, data._id, Globals.DEFAULT_ICON_WITH_JPG_EXTENTION_NAME, true, true, requireOverrideImage) : null;
            }

            // Copies every version with its expansions into view-model objects, keeping their
            // order.
            List<VersionItem> versions = new List<VersionItem>();
            foreach (var version in data.versions) {
                List<ExpansionItem> expansions = new List<ExpansionItem>();
                foreach (var expansion in version.expansions) {
                    ExpansionItem expansionItem = new ExpansionItem(expansion.name, expansion.size, expansion.uri);
                    expansions.Add(expansionItem);
                }
                VersionItem versionItem = new VersionItem(version.versionCode, version.versionName, version.compatibility, version.apkSize, version.apkUri, expansions, version.updateDate, version.isActive);
                versions.Add(versionItem);
            }

            // The first version flagged active becomes the current one; if no version is flagged,
            // it is null.
            VersionItem activeVersionItem = versions.FirstOrDefault((versionItem) => {
                return versionItem.IsActive;
            });


            // Server data has no version-name list or upload records, so both are passed as null.
            return new AppItem(data._id, data.packageId, data.name, data.chineseName, data.type, data.source, data.downloads, data.logoUri, logoImage, data.iconUri, iconImage, data.status, data.uploader, data.updateDate, data.creationDate, activeVersionItem, versions, null, null);
        }


        /// <summary>
        /// Here the caller chooses the image folder name, and each image is loaded only when its
        /// URI is not null.
        /// </summary>
        public static AppItem GetLocalAppItem(LocalAppDataStructure data, string imageFolderName) {
            BitmapSource logoImage = data.logoUri != null ? ImageHelper.GetImage(data.logoUri, imageFolderName, Globals.DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, true, true) : null;
            BitmapSource iconImage = data.iconUri != null ? ImageHelper.GetImage(data.iconUri, imageFolderName, Globals.DEFAULT_ICON_WITH_JPG_EXTENTION_NAME, true, true, true) : null;

            List<VersionItem> versions = new List<VersionItem>();
            SortedObservableCollection<string> versionNames = new SortedObservableCollection<string>();
            Dictionary<string, List<UploadItem>> uploadItemsDictionary = new Dictionary<string, List<UploadItem>>();
            foreach (var version in data.versions) {
                List<ExpansionItem> expansions = new List<ExpansionItem>();
                foreach (var expansion in version.expansions) {
                    ExpansionItem expansionItem = new ExpansionItem(expansion.name, expansion.size, expansion.uri);
                    expansions.Add(expansionItem);
                }
                VersionItem versionItem = new VersionItem(version.versionCode, version.versionName, version.compatibility, version.apkSize, version.apkUri, expansions, version.updateDate, version.isActive);
                versions.Add(versionItem);

                versionNames.Add(version.versionName);
                List<UploadItem> uploadItems = new List<UploadItem>();
                // Indexing UploadDataDictionary by version name throws when a version has no
                // entry, so stored data needs a list, possibly empty, for every version.
                for (int i = 0; i < data.UploadDataDictionary[version.versionName].Count; i++) {
                    var uploadEntry = data.UploadDataDictionary[version.versionName][i];
                    // Restores each stored upload with its path, progress, uploaded size and
                    // state; the last argument is true for every item rebuilt here.
                    uploadItems.Add(new UploadItem(uploadEntry.FileName, uploadEntry.FileSize, uploadEntry.CosPath, uploadEntry.UploadProgress, uploadEntry.UploadedSize, uploadEntry.UploadState, true));
                }
                // Dictionary.Add throws on a repeated key, so two versions sharing a name make the
                // conversion fail.
                uploadItemsDictionary.Add(version.versionName, uploadItems);
            }

            VersionItem activeVersionItem = versions.FirstOrDefault((versionItem) => {
                return versionItem.IsActive;
            });


            return new AppItem(data._id, data.packageId, data.name, data.chineseName, data.type, data.source, data.downloads, data.logoUri, logoImage, data.iconUri, iconImage, data.status, data.uploader, data.updateDate, data.creationDate, activeVersionItem, versions, versionNames, uploadItemsDictionary);
        }

        /// <summary>
        /// Reads item.UploadItemsDictionary for every version name, so the item needs a dictionary
        /// with an entry for each version, as GetLocalAppItem builds; GetAppItem passes null for
        /// it.
        /// </summary>
        public static LocalAppDataStructure GetLocalAppData(AppItem item) {
            LocalAppDataStructure result = new LocalAppDataStructure {
                _id = item.Id,
                packageId = item.PackageId,
                name = item.Name,
                chineseName = item.ChineseName,
                type = item.AppType,
                source = item.Source,
                logoUri = item.LogoUri,
                iconUri = item.IconUri,
                downloads = item.Downloads,
                status = item.Status,
                uploader = item.Uploader,
                updateDate = item.UpdateDate,
                creationDate = item.CreationDate
            };

            // Both arrays are sized to the version count, so index i in versions and VersionNames
            // refers to the same version.
            result.versions = new VersionDataStructure[item.Versions.Count];
            result.VersionNames = new string[item.Versions.Count];
            result.UploadDataDictionary = new Dictionary<string, List<UploadDataStructure>>();
            for (int i = 0; i < item.Versions.Count; i++) {
                result.versions[i] = new VersionDataStructure {
                    versionCode = item.Versions[i].VersionCode,
                    versionName = item.Versions[i].VersionName,
                    compatibility = item.Versions[i].Compatibility,
                    apkSize = item.Versions[i].ApkSize,
                    apkUri = item.Versions[i].ApkUri,
                    updateDate = item.Versions[i].UpdateDate,
                    isActive = item.Versions[i].IsActive
                };

                result.versions[i].expansions = new ExpansionDataStructure[item.Versions[i].Expansions.Count];
                for (int j = 0; j < item.Versions[i].Expansions.Count; j++) {
                    result.versions[i].expansions[j] = new ExpansionDataStructure {
                        name = item.Versions[i].Expansions[j].Name,
                        size = item.Versions[i].Expansions[j].Size,
                        uri = item.Versions[i].Expansions[j].Uri
                    };
                }

                result.VersionNames[i] = item.Versions[i].VersionName;
                List<UploadDataStructure> uploadItems = new List<UploadDataStructure>();
                // Only file name, size, storage path, progress, uploaded size and state are kept
                // for each upload.
                for (int j = 0; j < item.UploadItemsDictionary[item.Versions[i].VersionName].Count; j++) {
                    var uploadEntry = item.UploadItemsDictionary[item.Versions[i].VersionName][j];
                    uploadItems.Add(new UploadDataStructure {
                        FileName = uploadEntry.FileName,
                        FileSize = uploadEntry.FileSize,
                        CosPath = uploadEntry.CosPath,
                        UploadProgress = uploadEntry.UploadProgress,
                        UploadedSize = uploadEntry.UploadedSize,
                        UploadState = uploadEntry.UploadState
                    });
                }
                result.UploadDataDictionary.Add(item.Versions[i].VersionName, uploadItems);
            }

            return result;
        }
    }
}

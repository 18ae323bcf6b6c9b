/*
 * Holds one app version: its codes, compatibility, APK size and URI, expansion files, update date
 * and whether it is active. A nested field-only structure carries the same values under lowercase
 * names, with the expansions as structures in an array.
 */
using System.Collections.Generic;

namespace zenlavio.Model
{
    public class VersionItem
    {
        public VersionItem(string versionCode, string versionName, string compatibility, string apkSize, string apkUri, List<ExpansionItem> expansions, string updateDate, bool isActive)
        {
            VersionCode = versionCode;
            VersionName = versionName;
            Compatibility = compatibility;
            ApkSize = apkSize;
            ApkUri = apkUri;
            // The list reference is kept as given. The download managers take its sizes and URIs
            // after the APK's, so its order is the order files are counted and downloaded.
            Expansions = expansions;
            UpdateDate = updateDate;
            IsActive = isActive;
        }

        public string VersionCode { get; set; }
        public string VersionName { get; set; }
        public string Compatibility { get; set; }
        /// <summary>
        /// This size text is summed with the expansion sizes into the item's download total.
        /// </summary>
        public string ApkSize { get; set; }
        public string ApkUri { get; set; }
        public List<ExpansionItem> Expansions { get; set; }
        public string UpdateDate { get; set; }
        public bool IsActive { get; set; }

        public class VersionDataStructure
        {
            public string versionCode;
            public string versionName;
            public string compatibility;
            public string apkSize;
            public string apkUri;
            public ExpansionItem.ExpansionDataStructure[] expansions;
            public string updateDate;
            public bool isActive;
        }
    }
}

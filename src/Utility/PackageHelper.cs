using System.Text.RegularExpressions;

namespace zenlavio.Utility {
    public class PackageHelper {
        /// <summary>
        /// The package id in an APK's badging, or null when aapt cannot read it.
        /// </summary>
        public static string GetPackageId(string apkPath) {
            return GetApkValue(apkPath, "name");
        }

        /// <summary>
        /// A value of the badging's package line, e.g. versionCode or versionName.
        /// </summary>
        public static string GetApkValue(string apkPath, string name) {
            Match match = Regex.Match(AaptHelper.GetPackageInfo(apkPath, "package:"), "(?<![A-Za-z])" + name + "='([^']*)'");
            return match.Success ? match.Groups[1].Value : null;
        }

        public static string GetVersionCode(string packageId) {
            return GetDeviceValue(packageId, "versionCode");
        }

        public static string GetVersionName(string packageId) {
            return GetDeviceValue(packageId, "versionName");
        }

        public static (string PackageId, string VersionCode, string VersionName) GetMetaData(string packageId) {
            return (packageId, GetVersionCode(packageId), GetVersionName(packageId));
        }

        private static string GetDeviceValue(string packageId, string name) {
            Match match = Regex.Match(AdbHelper.GetPackageInfo(packageId, name), name + "=(\\S+)");
            return match.Success ? match.Groups[1].Value : null;
        }
    }
}

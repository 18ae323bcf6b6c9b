using System;

namespace zenlavio.Utility {
    public class CosHelper {
        public static string GetAppCosPath(string versionName, string fileName) {
            // A new GUID is drawn on every call, so the same file gets a different path each time
            // and the caller must keep the result.
            return "apps/" + Guid.NewGuid().ToString("N") + "/v" + versionName + "/" + fileName;
        }

        public static string GetApkCosPath(string versionName, string fileName) {
            return GetAppCosPath(versionName, fileName);
        }

        public static string GetObbCosPath(string versionName, string fileName) {
            return GetAppCosPath(versionName, fileName);
        }

        public static string GetVideoCosPath(string fileName) {
            return "videos/" + Guid.NewGuid().ToString("N") + "/" + fileName;
        }
    }
}

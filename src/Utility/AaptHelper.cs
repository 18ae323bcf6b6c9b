/*
 * Runs aapt dump badging on an APK from the APK's own folder through cmd and returns only the
 * output lines containing searchKeyword, ignoring case.
 */
using zenlavio.Constants;
using System.IO;

namespace zenlavio.Utility {
    public class AaptHelper {
        public static string GetPackageInfo(string path, string searchKeyword) {
            return CmdHelper.RunCmd("/C \"" + Globals.AAPT_EXECUTABLE_ABSOLUTE_PATH + " dump badging \"" + Path.GetFileName(path) + "\" | findstr -i \"" + searchKeyword + "\"\"", Path.GetDirectoryName(path));
        }
    }
}

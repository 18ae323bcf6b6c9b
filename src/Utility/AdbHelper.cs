/*
 * Wraps adb commands that install, remove, launch, stop and inspect apps and copy files on a
 * connected device. Each command is built as a string and run through CmdHelper, whose output text
 * is returned. The folder-specific helpers prefix a device root from Globals and funnel into
 * PushFile, so every pushed file lands at root + folder + "/" + name. File paths are wrapped in
 * double quotes, but package ids, folders and usernames are inserted as given.
 */
using zenlavio.Constants;
using System.Collections.Generic;
using System.Linq;

namespace zenlavio.Utility {
    public class AdbHelper {
        public static bool IsApkOnDevice(string packageId) {
            // Compares whole lines with "package:<id>" because list packages filters by substring
            // and can also return longer ids that contain this one; Trim drops the carriage return
            // left after splitting on '\n'.
            return CmdHelper.RunAdbCmd(" shell cmd package list packages " + packageId).Split('\n').Any(line => line.Trim().Equals("package:" + packageId));
        }

        public static string InstallApk(string file) {
            // Following adb install's options, -g grants runtime permissions, -d allows a version
            // downgrade and -r replaces an installed app.
            return CmdHelper.RunAdbCmd(" install -g -d -r \"" + file + "\"");
        }

        public static string UninstallApk(string packageId) {
            // First removes the app for user 0 while keeping its data (-k), then runs a plain
            // uninstall; only the second command's output is returned.
            CmdHelper.RunAdbCmd(" shell pm uninstall -k --user 0 " + packageId);
            return CmdHelper.RunAdbCmd(" shell pm uninstall " + packageId);
        }

        public static string PushFile(string source, string folder, string destination) {
            return CmdHelper.RunAdbCmd(" push \"" + source + "\" \"" + folder + "/" + destination + "\"");
        }

        public static string GetObbFiles(string packageId) {
            return CmdHelper.RunAdbCmd(" shell ls " + Globals.QUEST_OBB_FOLDER_ABSOLUTE_PATH + packageId);
        }

        public static string InstallObb(string source, string folder, string destination) {
            // folder is appended directly to the OBB root, so it names the subfolder, normally the
            // package id, that the file goes into.
            return PushFile(source, Globals.QUEST_OBB_FOLDER_ABSOLUTE_PATH + folder, destination);
        }

        public static void RemoveFolder(string folder) {
            CmdHelper.RunAdbCmd(" shell rm -r " + folder);
        }

        public static void UninstallObb(string packageId) {
            // Recursively deletes the whole OBB folder named after the package.
            RemoveFolder(Globals.QUEST_OBB_FOLDER_ABSOLUTE_PATH + packageId);
        }

        public static string CopyVideo(string source, string folder, string destination) {
            return PushFile(source, Globals.QUEST_EXCLUSIVE_FOLDER_ABSOLUTE_PATH + folder, destination);
        }

        public static string CopyVideo(string source, string destination) {
            // Uses Globals.PUBLISH_TYPE_VIDEO as the subfolder under the exclusive folder.
            return CopyVideo(source, Globals.PUBLISH_TYPE_VIDEO, destination);
        }

        public static string InstallUE4GameFile(string source, string folder, string destination) {
            return PushFile(source, Globals.QUEST_UE4GAME_FOLDER_ABSOLUTE_PATH + folder, destination);
        }

        public static string PushFolder(string source, string destination) {
            return CmdHelper.RunAdbCmd(" push \"" + source + "\" \"" + Globals.EXTERNAL_STORAGE_PATH + "/" + destination + "\"");
        }

        public static string GetPackageInfo(string packageId, string search) {
            return CmdHelper.RunAdbCmd(" shell dumpsys package " + packageId + " | findstr " + search);
        }

        public static string GetPackages(string option) {
            return CmdHelper.RunAdbCmd(" shell pm list packages " + option);
        }

        public static string[] GetRunningApps() {
            // Keeps the window-dump lines mentioning ActivityRecord, drops those of the shell and
            // system UI, then splits on single spaces so the tokens can be scanned.
            string[] data = CmdHelper.RunAdbCmd(" shell dumpsys window windows | findstr \"ActivityRecord\" | findstr /V \"com.oculus.vrshell\" | findstr /V \"com.android.systemui\"").Trim().Split(' ');
            List<string> list = new List<string>();

            for (int i = 0; i < data.Length; i++) {
                // The token after "u0" is a component name such as "com.x.game/.Main"; the part
                // before the slash, "com.x.game", is the package id.
                if (data[i].Equals("u0")) {
                    list.Add(data[i + 1].Split('/')[0]);
                }
            }
            // One app can own several windows, so repeated package ids are removed.
            return list.ToArray().Distinct().ToArray();
        }

        public static void StartApp(string packageId, string category) {
            // Enables the package first, since StopApp may have left it disabled, then monkey
            // sends a single launch event for the given category.
            CmdHelper.RunAdbCmd(" shell pm enable " + packageId);
            CmdHelper.RunAdbCmd(" shell monkey -p " + packageId + " -c " + category + " 1");
        }


        public static void StopApp(string packageId) {
            // The force-stop is followed by disable and enable, so the package ends up enabled
            // again.
            CmdHelper.RunAdbCmd(" shell am force-stop " + packageId);
            CmdHelper.RunAdbCmd(" shell pm disable " + packageId);
            CmdHelper.RunAdbCmd(" shell pm enable " + packageId);
        }

        public static void SetUsername(string username) {
            CmdHelper.RunAdbCmd(" shell settings put global username " + username);
        }

        public static void InstallUserJson(string json) {
            // json is a file name relative to the application's executable directory; it is pushed
            // to the root of external storage.
            CmdHelper.RunAdbCmd(" push \"" + Globals.APP_EXECUTABLE_DIRECTORY + "\\" + json + "\" " + Globals.EXTERNAL_STORAGE_PATH);
        }

        public static string GetExternalStoragePath() {
            // Trim removes the trailing newline from the echo output.
            return CmdHelper.RunAdbCmd(" shell echo $EXTERNAL_STORAGE").Trim();
        }

        public static string GetDiskSpaceDetails() {
            return CmdHelper.RunAdbCmd(" shell df");
        }

        public static string StartAdbServer() {
            return CmdHelper.RunCmd("/C " + Globals.ADB_EXECUTABLE_ABSOLUTE_PATH + " start-server");
        }

        public static bool KillAdbServer() {
            string command = "/C " + Globals.ADB_EXECUTABLE_ABSOLUTE_PATH + " kill-server";
            // Returns the result of starting the cmd process, not the output or success of
            // kill-server itself.
            return CmdHelper.AssembleProcess(Globals.COMMAND_EXECUTABLE, command).Start();
        }
    }
}

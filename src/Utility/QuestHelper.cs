using System.Linq;

namespace zenlavio.Utility {
    public class QuestHelper {
        /// <summary>
        /// True when adb lists a device that is ready (not offline or unauthorized).
        /// </summary>
        public static bool IsQuestConnected() {
            return CmdHelper.RunAdbCmd(" devices").Split('\n').Skip(1).Any(line => line.Trim().EndsWith("device"));
        }
    }

    public class QuestUserHelper {
        /// <summary>
        /// Pushes the user JSON files that ship next to the executable to the headset's storage.
        /// </summary>
        public static void PushUserJsons() {
            foreach (string file in System.IO.Directory.GetFiles(Constants.Globals.APP_EXECUTABLE_DIRECTORY, "user*.json")) {
                AdbHelper.InstallUserJson(System.IO.Path.GetFileName(file));
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Text;
using zenlavio.Constants;

namespace zenlavio.Utility {
    public class CmdHelper {
        /// <summary>
        /// Runs the command interpreter with the arguments and returns what it printed; empty
        /// when it could not run.
        /// </summary>
        public static string RunCmd(string arguments, string workingDirectory = null) {
            try {
                using (Process process = AssembleProcess(Globals.COMMAND_EXECUTABLE, arguments)) {
                    if (workingDirectory != null) process.StartInfo.WorkingDirectory = workingDirectory;
                    process.Start();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return output;
                }
            } catch (Exception) {
                return string.Empty;
            }
        }

        /// <summary>
        /// The outer quotes keep the quoted adb path and quoted arguments intact under /C.
        /// </summary>
        public static string RunAdbCmd(string arguments) {
            return RunCmd("/C \"" + Globals.ADB_EXECUTABLE_ABSOLUTE_PATH + arguments + "\"");
        }

        public static Process AssembleProcess(string fileName, string arguments) {
            return new Process {
                StartInfo = new ProcessStartInfo(fileName, arguments) {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    StandardOutputEncoding = Encoding.UTF8
                }
            };
        }
    }
}

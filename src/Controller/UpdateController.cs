/*
 * Checks the update service for a release newer than the given version and, when one exists,
 * starts the updater program with its download link and shuts the application down. A null
 * download, an equal or older version, or a failed process start leaves the app running.
 */
using Newtonsoft.Json;
using zenlavio.Model;
using Semver;
using System;
using System.Diagnostics;
using System.Windows;
using static zenlavio.Constants.Globals;

namespace zenlavio.Controller
{
    public class UpdateController
    {
        public static UpdateController instance = null;

        public static UpdateController GetInstance()
        {
            if (instance == null)
            {
                instance = new UpdateController();
                return instance;
            }
            else return instance;
        }

        public void Update(string version)
        {
            string result = Utility.WebHelper.DownloadResource(GET_LATEST_UPDATE_ABSOLUTE_PATH, null, null);
            if (result != null)
            {
                Model.Update latestVersion = JsonConvert.DeserializeObject<Model.Update>(result);
                // Versions may omit minor and patch and compare numerically: a server "1.10"
                // against a current "1.2" is 1.10.0 versus 1.2.0, which is greater than zero, so
                // the update runs.
                if (latestVersion != null && SemVersion.CompareSortOrder(SemVersion.Parse(latestVersion.VersionCode, SemVersionStyles.OptionalMinorPatch), SemVersion.Parse(version, SemVersionStyles.OptionalMinorPatch)) > 0)
                {
                    try
                    {
                        var startInfo = new ProcessStartInfo("快斯特宝箱升级.exe")
                        {
                            Arguments = "\"" + latestVersion.DownloadLink + "\"",
                            WorkingDirectory = APP_EXECUTABLE_DIRECTORY
                        };
                        var process = new Process { StartInfo = startInfo };
                        process.Start();
                        // The app exits only once the started process reports an id; exceptions
                        // from starting it are swallowed.
                        if (process.Id > 0) Application.Current.Shutdown();
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}

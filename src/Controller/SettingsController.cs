/*
 * Exposes two fixed save folders and one registry-backed option through a single
 * SettingsController created on first use. Callers reach the options as GetInstance().Options.
 * UseMultipartDownload reads the current user's registry on every get and writes it on every set,
 * so no value is held in memory.
 */
using Microsoft.Win32;
using static zenlavio.Constants.Globals;

namespace zenlavio.Controller
{
    public class SettingsController
    {
        public static SettingsController instance = null;

        public static SettingsController GetInstance()
        {
            if (instance == null)
            {
                instance = new SettingsController();
                return instance;
            }
            else return instance;
        }

        public SettingsOptions Options { get; } = new SettingsOptions();
    }

    public class SettingsOptions
    {
        public string AppDataSaveFolder { get; } = APP_DATA_SAVE_FOLDER_ABSOLUTE_PATH;

        public string VideoDataSaveFolder { get; } = VIDEO_DATA_SAVE_FOLDER_ABSOLUTE_PATH;

        /// <summary>
        /// Kept in the current user's registry, off until it is turned on.
        /// </summary>
        public bool UseMultipartDownload
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY_MY_APPLICATION_PATH))
                {
                    // The value is stored as bool.ToString() text, so only "True" reads as on; a
                    // missing key gives null through key?. and so false.
                    return bool.TrueString.Equals(key?.GetValue(REGISTRY_VALUE_NAME_USE_MULTIPART_DOWNLOAD));
                }
            }
            set
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY_MY_APPLICATION_PATH))
                {
                    key.SetValue(REGISTRY_VALUE_NAME_USE_MULTIPART_DOWNLOAD, value.ToString());
                }
            }
        }
    }
}

/*
 * Holds one headset package as a bindable model. The constructor takes the package id and version
 * pair read from the device. The remaining properties are filled in later, when MainWindow matches
 * the app against the catalogue and fetches its icon. Each settable property stores its value
 * through the base class's Set.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using zenlavio.Model;

namespace zenlavio
{
    /// <summary>
    /// An app on the headset, matched against the catalogue when it is in it.
    /// </summary>
    public class InstalledApp : NotifyingModel
    {
        public InstalledApp((string PackageId, string VersionCode, string VersionName) metaData)
        {
            PackageId = metaData.PackageId;
            // Name starts as the package id, so an app that is not in the catalogue still shows a
            // label; matching replaces it with the catalogue name.
            Name = metaData.PackageId;
            VersionCode = metaData.VersionCode;
            VersionName = metaData.VersionName;
        }

        public string PackageId { get; }

        public string Name { get => name; set => Set(ref name, value); }
        private string name;

        public string ChineseName { get => chineseName; set => Set(ref chineseName, value); }
        private string chineseName;

        public string VersionCode { get => versionCode; set => Set(ref versionCode, value); }
        private string versionCode;

        public string VersionName { get => versionName; set => Set(ref versionName, value); }
        private string versionName;

        public BitmapSource Icon { get => icon; set => Set(ref icon, value); }
        private BitmapSource icon;

        public bool IsInRepository { get => isInRepository; set => Set(ref isInRepository, value); }
        private bool isInRepository;

        public Brush ButtonBackgroundColor { get => buttonBackgroundColor; set => Set(ref buttonBackgroundColor, value); }
        private Brush buttonBackgroundColor = CColors.ButtonNormalBackground;
    }
}

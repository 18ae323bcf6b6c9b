using System.Windows.Media.Imaging;
using static zenlavio.Constants.Globals;

namespace zenlavio.Model
{
    /// <summary>
    /// What apps and videos share in the catalogue: the id, the download count, the logo and the
    /// download and install state.
    /// </summary>
    public abstract class DownloadableItem : NotifyingModel
    {
        public string Id { get; set; }

        public int Downloads { get => downloads; set => Set(ref downloads, value); }
        private int downloads;

        public string LogoUri { get => logoUri; set => Set(ref logoUri, value); }
        private string logoUri;

        public BitmapSource Logo { get => logo; set => Set(ref logo, value); }
        private BitmapSource logo;

        public string InstallState { get => installState; set => Set(ref installState, value); }
        private string installState = ITEM_INSTALL_STATE_UNINSTALLED;

        public DownloadItem ModelDownloadItem { get => modelDownloadItem; set => Set(ref modelDownloadItem, value); }
        private DownloadItem modelDownloadItem;
    }
}

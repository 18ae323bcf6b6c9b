/*
 * Holds the download progress of one list item. The percentage and downloaded size raise
 * PropertyChanged through Set, while the total size is a plain property.
 */
namespace zenlavio.Model
{
    /// <summary>
    /// The progress of an item's download, as the list shows it.
    /// </summary>
    public class DownloadItem : NotifyingModel
    {
        public DownloadItem(int progress, string downloadedSize, string totalSize)
        {
            DownloadProgress = progress;
            DownloadedSize = downloadedSize;
            TotalSize = totalSize;
        }

        public int DownloadProgress { get => downloadProgress; set => Set(ref downloadProgress, value); }
        private int downloadProgress;

        public string DownloadedSize { get => downloadedSize; set => Set(ref downloadedSize, value); }
        private string downloadedSize;

        /// <summary>
        /// This property does not raise PropertyChanged, so changing it later does not update the
        /// view by itself.
        /// </summary>
        public string TotalSize { get; set; }
    }
}

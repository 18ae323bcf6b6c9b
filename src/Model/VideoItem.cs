/*
 * Describes one catalogue video. It adds a name, encoding details, size, file URI, status,
 * uploader and dates to the shared downloadable fields, plus the upload items used while
 * publishing it. The constructor fills every field, including the inherited Id, Downloads, LogoUri
 * and Logo. The nested structure carries the same values, with the id named _id and no logo image.
 */
using System.Windows.Media.Imaging;

namespace zenlavio.Model
{
    public class VideoItem : DownloadableItem
    {
        public VideoItem(string id, string name, string resolution, string codec, string frameRate, string type, string format, string size, int downloads, string logoUri, BitmapSource logo, string fileUri, string status, string uploader, string updateDate, string creationDate)
        {
            Id = id;
            Name = name;
            Resolution = resolution;
            Codec = codec;
            FrameRate = frameRate;
            VideoType = type;
            Format = format;
            Size = size;
            Downloads = downloads;
            LogoUri = logoUri;
            Logo = logo;
            FileUri = fileUri;
            Status = status;
            Uploader = uploader;
            UpdateDate = updateDate;
            CreationDate = creationDate;
        }

        public string Name { get; set; }
        public string Resolution { get; set; }
        public string Codec { get; set; }
        public string FrameRate { get; set; }
        public string VideoType { get; set; }
        public string Format { get; set; }

        /// <summary>
        /// Size raises PropertyChanged so a bound view updates. DownloadManagerBase reads it as the
        /// video's whole download total.
        /// </summary>
        public string Size { get => size; set => Set(ref size, value); }
        private string size;

        /// <summary>
        /// FileDownloadManager downloads this single URL for a video.
        /// </summary>
        public string FileUri { get; set; }
        public string Status { get; set; }
        public string Uploader { get; set; }
        public string UpdateDate { get; set; }
        public string CreationDate { get; set; }

        /// <summary>
        /// The video file being published; TempItem keeps the one it replaced until the new upload
        /// has succeeded.
        /// </summary>
        public UploadItem VideoUploadItem { get => videoUploadItem; set => Set(ref videoUploadItem, value); }
        private UploadItem videoUploadItem;

        public UploadItem TempItem { get; set; }

        public class VideoDataStructure
        {
            public string _id;
            public string name;
            public string resolution;
            public string codec;
            public string frameRate;
            public string type;
            public string format;
            public string size;
            public int downloads;
            /// <summary>
            /// Only the logo's URI travels in this structure; the BitmapSource is passed to the
            /// constructor separately.
            /// </summary>
            public string logoUri;
            public string fileUri;
            public string status;
            public string uploader;
            public string updateDate;
            public string creationDate;
        }
    }
}

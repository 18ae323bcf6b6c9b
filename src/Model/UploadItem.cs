using static zenlavio.Constants.Globals;

namespace zenlavio.Model
{
    /// <summary>
    /// A file being published to cloud storage, with its progress.
    /// </summary>
    public class UploadItem : NotifyingModel
    {
        /// <summary>
        /// An item restored from a saved draft that was still uploading has no upload behind it
        /// any more, so it counts as failed.
        /// </summary>
        public UploadItem(string fileName, string fileSize, string cosPath, int uploadProgress, string uploadedSize, string uploadState, bool isRestored)
        {
            FileName = fileName;
            FileSize = fileSize;
            CosPath = cosPath;
            UploadProgress = uploadProgress;
            UploadedSize = uploadedSize;
            UploadState = isRestored && uploadState == ITEM_UPLOAD_STATE_UPLOADING ? ITEM_UPLOAD_STATE_FAILED : uploadState;
        }

        public string FileName { get; set; }
        public string FileSize { get; set; }
        public string CosPath { get; set; }

        public int UploadProgress { get => uploadProgress; set => Set(ref uploadProgress, value); }
        private int uploadProgress;

        public string UploadedSize { get => uploadedSize; set => Set(ref uploadedSize, value); }
        private string uploadedSize;

        public string UploadState { get => uploadState; set => Set(ref uploadState, value); }
        private string uploadState;

        public class UploadDataStructure
        {
            public string FileName;
            public string FileSize;
            public string CosPath;
            public int UploadProgress;
            public string UploadedSize;
            public string UploadState;
        }
    }
}

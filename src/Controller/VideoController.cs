/*
 * Keeps the client-side list of videos and a filtered view of it, and wraps the server calls that
 * read, create and update videos and count their downloads. InitVideoItems fills VideoItems from
 * the approved-video resource, and InitVideoImages then loads a logo for each item, both in
 * parallel. Filter and Search rebuild FilterItems from VideoItems, so they see only what has been
 * loaded. The remaining methods send URL-encoded form bodies through WebHelper and read JSON
 * replies with Newtonsoft.Json, treating a null reply as failure.
 */
using Newtonsoft.Json;
using zenlavio.Constants;
using zenlavio.Model;
using zenlavio.Utility;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace zenlavio.Controller
{
    public class VideoController
    {
        /// <summary>
        /// Backing field for GetInstance, which creates the controller on first use and returns
        /// that same object after that.
        /// </summary>
        public static VideoController instance;
        public ObservableCollection<VideoItem> VideoItems { get; set; }
        public VideoItem CurrentModelItem { get; set; }
        /// <summary>
        /// Rebuilt from scratch by every Filter or Search call. It holds the same VideoItem objects
        /// as VideoItems, not copies.
        /// </summary>
        public ObservableCollection<VideoItem> FilterItems { get; set; }

        public static VideoController GetInstance()
        {
            if (instance == null)
            {
                instance = new VideoController();
            }
            return instance;
        }

        public VideoController()
        {
            VideoItems = new ObservableCollection<VideoItem>();
            FilterItems = new ObservableCollection<VideoItem>();
        }

        /// <summary>
        /// Builds items on parallel worker threads, so their order can differ from the server's.
        /// When given, addVideoItemInUIContext may be called from several threads at once. Without
        /// it, items go into VideoItems under a lock, because ObservableCollection is not
        /// synchronized. A null download leaves the collection unchanged.
        /// </summary>
        public void InitVideoItems(Action<VideoItem> addVideoItemInUIContext)
        {
            string data = WebHelper.DownloadResource(Globals.GET_APPROVED_VIDEOS_URI_ABSOLUTE_PATH, null, null);
            if (data != null)
            {
                Parallel.ForEach(JsonConvert.DeserializeObject<VideoItem.VideoDataStructure[]>(data), delegate (VideoItem.VideoDataStructure dataItem)
                {
                    VideoItem videoItem = VideoHelper.GetVideoItem(dataItem, false, false);
                    if (addVideoItemInUIContext != null)
                    {
                        addVideoItemInUIContext(videoItem);
                    }
                    else
                    {
                        lock (VideoItems)
                        {
                            VideoItems.Add(videoItem);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Run this after VideoItems is filled. Each item's Logo is fetched in parallel by
        /// ImageHelper.GetImage, using the item's LogoUri and Id with the default JPG logo name.
        /// </summary>
        public void InitVideoImages()
        {
            Parallel.ForEach(VideoItems, delegate (VideoItem item)
            {
                item.Logo = ImageHelper.GetImage(item.LogoUri, item.Id, Globals.DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, false, true);
            });
        }

        public void Filter(string type)
        {
            FilterItems.Clear();
            if (type.Equals(Globals.TYPE_ALL))
            {
                foreach (VideoItem videoItem in VideoItems)
                {
                    FilterItems.Add(videoItem);
                }
                return;
            }
            foreach (VideoItem videoItem in VideoItems)
            {
                // Only the video type is lowercased, so type must already be lowercase to match.
                // For example, VideoType Drama matches drama but not Drama.
                if (videoItem.VideoType.ToLower().Contains(type))
                {
                    FilterItems.Add(videoItem);
                }
            }
        }

        public void Search(string keyword)
        {
            FilterItems.Clear();
            foreach (VideoItem videoItem in VideoItems)
            {
                // Matches the keyword case-insensitively against name, resolution, codec, frame
                // rate and format, but not type. An empty keyword matches every item whose five
                // fields are non-null.
                if (videoItem.Name.ToLower().Contains(keyword.ToLower()) || videoItem.Resolution.ToLower().Contains(keyword.ToLower()) || videoItem.Codec.ToLower().Contains(keyword.ToLower()) || videoItem.FrameRate.ToLower().Contains(keyword.ToLower()) || videoItem.Format.ToLower().Contains(keyword.ToLower()))
                {
                    FilterItems.Add(videoItem);
                }
            }
        }

        /// <summary>
        /// Sends id=&lt;Id&gt; as a PUT form. The local Downloads count goes up by one only when
        /// the reply's Status equals the success constant, so the count tracks what the server
        /// accepted.
        /// </summary>
        public bool IncrementVideoDownload(MainWindow mainWindow, DownloadableItem item)
        {
            string apiUri = Globals.INCREMENT_VIDEO_DOWNLOAD_ABSOLUTE_PATH;
            string method = Globals.WEB_REQUEST_METHOD_PUT;
            string contentType = Globals.WEB_FORM_ENCODING_TYPE_URLENCODED;
            string content = "id=" + item.Id;
            string response = WebHelper.SendRequest(apiUri, method, contentType, content, null);
            if (response != null && JsonConvert.DeserializeObject<DownloadDataStructure>(response).Status.Equals(Globals.RESPONSE_STATUS_SUCCESS))
            {
                item.Downloads++;
                return true;
            }
            return false;
        }

        public VideoItem GetVideo(string id)
        {
            // Appends the id as-is to the path. The reply is one video object, turned into a
            // VideoItem field by field, with its logo loaded at once.
            string data = WebHelper.DownloadResource(Globals.GET_VIDEO_BY_ID_URI_ABSOLUTE_PATH + id, null, null);
            if (data != null)
            {
                VideoItem.VideoDataStructure dataItem = JsonConvert.DeserializeObject<VideoItem.VideoDataStructure>(data);
                BitmapSource logo = ImageHelper.GetImage(dataItem.logoUri, dataItem._id, Globals.DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, false, false);
                return new VideoItem(dataItem._id, dataItem.name, dataItem.resolution, dataItem.codec, dataItem.frameRate, dataItem.type, dataItem.format, dataItem.size, dataItem.downloads, dataItem.logoUri, logo, dataItem.fileUri, dataItem.status, dataItem.uploader, dataItem.updateDate, dataItem.creationDate);
            }
            return null;
        }

        /// <summary>
        /// Passes every text field to Uri.EscapeDataString, which throws on null, so all of them
        /// must be set before calling.
        /// </summary>
        public string AddVideo(VideoItem item)
        {
            string apiUri = Globals.ADD_VIDEO_URI_ABSOLUTE_PATH;
            string method = Globals.WEB_REQUEST_METHOD_POST;
            string contentType = Globals.WEB_FORM_ENCODING_TYPE_URLENCODED;
            // Form fields are escaped and joined; Downloads is sent as its decimal text.
            string content = "name=" + Uri.EscapeDataString(item.Name) + "&resolution=" + Uri.EscapeDataString(item.Resolution) + "&codec=" + Uri.EscapeDataString(item.Codec) + "&frameRate=" + Uri.EscapeDataString(item.FrameRate) + "&format=" + Uri.EscapeDataString(item.Format) + "&type=" + Uri.EscapeDataString(item.VideoType) + "&size=" + Uri.EscapeDataString(item.Size) + "&logoUri=" + Uri.EscapeDataString(item.LogoUri) + "&fileUri=" + Uri.EscapeDataString(item.FileUri) + "&downloads=" + item.Downloads.ToString() + "&status=" + Uri.EscapeDataString(item.Status) + "&uploader=" + Uri.EscapeDataString(item.Uploader);
            string response = WebHelper.SendRequest(apiUri, method, contentType, content, null);
            if (response != null)
            {
                // Returns any reply other than the error constant with its double quotes stripped,
                // e.g. "5f1c" becomes 5f1c. A null reply and an error reply both return
                // RESPONSE_STATUS_ERROR, so callers compare against that constant.
                if (!response.Equals(Globals.RESPONSE_STATUS_ERROR))
                {
                    return response.Replace("\"", string.Empty);
                }
                return Globals.RESPONSE_STATUS_ERROR;
            }
            return Globals.RESPONSE_STATUS_ERROR;
        }

        /// <summary>
        /// Sends the same fields as AddVideo, with type before format, as a PUT to the update path
        /// plus Id. Returns true only when the reply's Result.Ok equals 1; a null reply gives
        /// false.
        /// </summary>
        public bool UpdateVideo(VideoItem item)
        {
            string apiUri = Globals.UPDATE_VIDEO_URI_ABSOLUTE_PATH + item.Id;
            string method = Globals.WEB_REQUEST_METHOD_PUT;
            string contentType = Globals.WEB_FORM_ENCODING_TYPE_URLENCODED;
            string content = "name=" + Uri.EscapeDataString(item.Name) + "&resolution=" + Uri.EscapeDataString(item.Resolution) + "&codec=" + Uri.EscapeDataString(item.Codec) + "&frameRate=" + Uri.EscapeDataString(item.FrameRate) + "&type=" + Uri.EscapeDataString(item.VideoType) + "&format=" + Uri.EscapeDataString(item.Format) + "&size=" + Uri.EscapeDataString(item.Size) + "&logoUri=" + Uri.EscapeDataString(item.LogoUri) + "&fileUri=" + Uri.EscapeDataString(item.FileUri) + "&downloads=" + item.Downloads.ToString() + "&status=" + Uri.EscapeDataString(item.Status) + "&uploader=" + Uri.EscapeDataString(item.Uploader);
            string response = WebHelper.SendRequest(apiUri, method, contentType, content, null);
            if (response != null && JsonConvert.DeserializeObject<UploadDataStructure>(response).Result.Ok.Equals(1))
            {
                return true;
            }
            return false;
        }

    }
}

/*
 * Builds a VideoItem from a VideoDataStructure by copying its fields one to one. Before that it
 * can load the logo image through ImageHelper.
 */
using System.Windows.Media.Imaging;
using zenlavio.Constants;
using zenlavio.Model;
using static zenlavio.Model.VideoItem;

namespace zenlavio.Utility {
    public class VideoHelper {
        /// <summary>
        /// 从 VideoDataStructure 创建一个新项目
        /// </summary>
        public static VideoItem GetVideoItem(VideoDataStructure data, bool requireOverrideImage = true, bool initImage = true) {
            // With initImage false no image is fetched and the item gets a null logo;
            // requireOverrideImage is passed to ImageHelper unchanged.
            BitmapSource logoImage = initImage ? ImageHelper.GetImage(data.logoUri, data._id, Globals.DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, false, requireOverrideImage) : null;

            return new VideoItem(data._id, data.name, data.resolution, data.codec, data.frameRate, data.type, data.format, data.size, data.downloads, data.logoUri, logoImage, data.fileUri, data.status, data.uploader, data.updateDate, data.creationDate);
        }
    }
}

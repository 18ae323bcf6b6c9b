/*
 * Holds the fixed option lists that describe apps and videos, each kept as a shared static
 * ObservableCollection<string> so that views bound to a list are notified when an entry is added
 * or removed.
 */
using System.Collections.ObjectModel;

namespace zenlavio.Model
{
    /// <summary>
    /// 数据源。
    /// </summary>
    public class DataSource
    {
        /// <summary>
        /// This is the only list without a trailing "其它" catch-all entry; every other list here
        /// ends with one.
        /// </summary>
        public static ObservableCollection<string> AppTypeNames = new ObservableCollection<string>()
        {
            "应用",
            "游戏"
        };

        /// <summary>
        /// These are public static fields, not readonly ones, so any code can replace or edit a
        /// list, and every reader sees the same instance.
        /// </summary>
        public static ObservableCollection<string> AppSourceNames = new ObservableCollection<string>()
        {
            "Quest商店",
            "SideQuest",
            "Go/Gear商店",
            "itch.io",
            "2D",
            "其它"
        };

        /// <summary>
        /// The resolution buckets are open-ended at both ends, running from below 4K to above 8K.
        /// </summary>
        public static ObservableCollection<string> VideoResolutionNames = new ObservableCollection<string>()
        {
            "<4k",
            "4K",
            "5K",
            "6K",
            "7K",
            "8K",
            ">8K",
            "其它"
        };

        public static ObservableCollection<string> VideoCodecNames = new ObservableCollection<string>()
        {
            "AVC/H.264",
            "HEVC/H.265",
            "VVC/H.266",
            "VP8",
            "VP9",
            "AV1",
            "其它"
        };

        public static ObservableCollection<string> VideoFrameRateNames = new ObservableCollection<string>()
        {
            "<60fps",
            "60fps",
            "90fps",
            "120fps",
            ">120fps",
            "其它"
        };

        public static ObservableCollection<string> VideoTypeNames = new ObservableCollection<string>()
        {
            "人文",
            "自然",
            "旅游",
            "科技",
            "动物",
            "政治经济",
            "娱乐搞笑",
            "生活方式",
            "其它"
        };

        /// <summary>
        /// Each entry names a frame layout and, for the 180° and 360° kinds, a projection, with its
        /// abbreviation in parentheses.
        /// </summary>
        public static ObservableCollection<string> VideoFormatNames = new ObservableCollection<string>()
        {
            "2D",
            "左右3D（SBS）",
            "上下3D（OU）",
            "红蓝3D（Anaglyph）",
            "VR180（3D Fisheye）",
            "200°立体3D",
            "360°等距柱状投影（EQ）",
            "3D 360°等距柱状投影（3D EQ）",
            "360°球面投影（EAC）",
            "3D 360°球面投影（3D EAC）",
            "其它"
        };
    }
}

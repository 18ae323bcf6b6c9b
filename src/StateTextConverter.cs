using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using static zenlavio.Constants.Globals;

namespace zenlavio
{
    /// <summary>
    /// Shows an item's install or upload state in words.
    /// </summary>
    public class StateTextConverter : IValueConverter
    {
        /// <summary>
        /// Install and upload states share one table, so their constant values must all differ. A
        /// duplicate key throws when the type is initialised.
        /// </summary>
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>()
        {
            { ITEM_INSTALL_STATE_UNINSTALLED, "未安装" },
            { ITEM_INSTALL_STATE_PREPARING, "准备下载" },
            { ITEM_INSTALL_STATE_DOWNLOADING, "下载中" },
            { ITEM_INSTALL_STATE_INSTALLING, "安装中" },
            { ITEM_INSTALL_STATE_INSTALLED, "已安装" },
            { ITEM_INSTALL_STATE_HASUPDATE, "有更新" },
            { ITEM_UPLOAD_STATE_UPLOADING, "上传中" },
            { ITEM_UPLOAD_STATE_UPLOADED, "已上传" },
            { ITEM_UPLOAD_STATE_FAILED, "上传失败" }
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unknown states and values that are not strings are shown unchanged.
            return value is string state && texts.TryGetValue(state, out string text) ? text : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: edits are never written back to the source.
            return Binding.DoNothing;
        }
    }
}

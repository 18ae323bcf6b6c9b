using System.Windows.Media;

namespace zenlavio
{
    /// <summary>
    /// The installed app button's backgrounds: highlighted when the catalogue has a newer version.
    /// </summary>
    public static class CColors
    {
        public static readonly Brush ButtonHighlightBackground = Brushes.Orange;

        public static readonly Brush ButtonNormalBackground = Brushes.LightGray;
    }
}

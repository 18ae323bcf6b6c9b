/*
 * Describes one expansion file of an app version by name, size text and URI. The nested field-only
 * class has matching lowercase fields and is held in an array in VersionItem's structure.
 */
namespace zenlavio.Model
{
    /// <summary>
    /// An OBB file of an app version.
    /// </summary>
    public class ExpansionItem
    {
        public ExpansionItem(string name, string size, string uri)
        {
            Name = name;
            Size = size;
            Uri = uri;
        }

        public string Name { get; set; }
        /// <summary>
        /// DownloadManagerBase sums this size text into bytes with ByteFormatter.GetBytes.
        /// </summary>
        public string Size { get; set; }
        public string Uri { get; set; }

        public class ExpansionDataStructure
        {
            public string name;
            public string size;
            public string uri;
        }
    }
}

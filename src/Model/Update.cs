namespace zenlavio.Model
{
    /// <summary>
    /// The latest release of the program.
    /// </summary>
    public class Update
    {
        public string VersionCode { get; set; }
        public string DownloadLink { get; set; }
    }

    /// <summary>
    /// The API server's answer to a download count.
    /// </summary>
    public class DownloadDataStructure
    {
        public string Status { get; set; }
    }
}

namespace zenlavio.Network
{
    /// <summary>
    /// An enum stating the state of a download segment.
    /// </summary>
    public enum SegmentState
    {
        /// <summary>
        /// This segment is currently idle. No downloads have been tried yet.
        /// </summary>
        Idle,
        /// <summary>
        /// This segment is trying to connect to the remote location and retrieve some data.
        /// </summary>
        Connecting,
        /// <summary>
        /// This segment is downloading data from the remote location.
        /// </summary>
        Downloading,
        /// <summary>
        /// This segment was paused at some point of time.
        /// </summary>
        Paused,
        /// <summary>
        /// This segment has finished downloading the specified part of the file.
        /// </summary>
        Finished,
        /// <summary>
        /// This segment encountered an error.
        /// </summary>
        Error
    }
}

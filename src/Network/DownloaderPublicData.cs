namespace zenlavio.Network
{
    /// <summary>
    /// An enum that indicates the current state of the downloader.
    /// </summary>
    public enum DownloaderState : byte
    {
        /// <summary>
        /// The download is not yet prepared or ready.
        /// </summary>
        NeedToPrepare,
        /// <summary>
        /// The downloader is currently sending a request to get the headers of the file.
        /// </summary>
        Preparing,
        /// <summary>
        /// The downloader has incurred a reconnect and is waiting for some time period before continuing downloading.
        /// </summary>
        WaitingForReconnect,
        /// <summary>
        /// The downloader is ready to start downloading.
        /// </summary>
        Prepared,
        /// <summary>
        /// The download is currently downloading the file.
        /// </summary>
        Working,
        /// <summary>
        /// The current workload which working threads is being executed is pausing.
        /// </summary>
        Pausing,
        /// <summary>
        /// The all active threads have been cancelled.
        /// </summary>
        Paused,
        /// <summary>
        /// The downloader has succeeded in downloading the file.
        /// </summary>
        Ended,
        /// <summary>
        /// An error has occured.
        /// </summary>
        EndedWithError
    }

    /// <summary>
    /// Splits a remote file into download segments.
    /// </summary>
    public interface ISegmentCalculator
    {
        /// <summary>
        /// Calculates the start and end position for each segment from <c>0</c> to <paramref name="segmentCount"/>.
        /// </summary>
        /// <param name="segmentCount">The number of segments to get</param>
        /// <param name="remoteFileInfo">Information about the file you want segments from.</param>
        /// <returns>An array of <see cref="CalculatedSegment"/>s.</returns>
        CalculatedSegment[] GetSegments(int segmentCount, RemoteFileInfo remoteFileInfo);
    }
}

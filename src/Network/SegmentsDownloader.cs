using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using zenlavio.Constants;
using zenlavio.Exceptions;

namespace zenlavio.Network
{
    /// <summary>
    /// Downloads one file in segments, each on its own thread with an HTTP range request, into
    /// LocalFile at the segment's offset. It ends in Ended, EndedWithError or Paused.
    /// </summary>
    public class SegmentsDownloader
    {
        private static readonly HttpClient client = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

        private readonly SegmentsDownloadManager manager;
        private readonly int segmentCount;
        private readonly List<Segment> segments = new List<Segment>();
        private readonly object stateLock = new object();
        private DownloaderState state = DownloaderState.NeedToPrepare;
        private volatile bool stopRequested, failed;
        private bool restartedForSlowness;

        public event EventHandler StateChanged;
        public event EventHandler InfoReceived;
        public event EventHandler<SegmentEventArgs> SegmentStarting;
        public event EventHandler<SegmentEventArgs> SegmentStarted;
        public event EventHandler<SegmentEventArgs> SegmentStoped;
        public event EventHandler<SegmentEventArgs> SegmentFailed;
        public event EventHandler<SegmentEventArgs> RestartingSegment;

        public SegmentsDownloader(SegmentsDownloadManager manager, string url, string localFile, int segmentCount)
        {
            this.manager = manager;
            this.segmentCount = segmentCount;
            ResourceLocation = url;
            LocalFile = localFile;
        }

        public string ResourceLocation { get; set; }

        public string LocalFile { get; }

        public RemoteFileInfo RemoteFileInfo { get; private set; }

        /// <summary>
        /// The running segment threads; lock it to read it.
        /// </summary>
        public List<Thread> Threads { get; } = new List<Thread>();

        /// <summary>
        /// Set by the manager when the average rate is too low; the segment is then restarted once
        /// on a new connection.
        /// </summary>
        public bool IsDownloadSlow { get; set; }

        public DownloaderState State
        {
            get { return state; }
        }

        public double Rate
        {
            get { lock (segments) return segments.Sum(segment => segment.Rate); }
        }

        public long Transfered
        {
            get { lock (segments) return segments.Sum(segment => segment.Transfered); }
        }

        public bool IsStopped()
        {
            return state != DownloaderState.Preparing && state != DownloaderState.Working
                && state != DownloaderState.WaitingForReconnect && state != DownloaderState.Pausing;
        }

        /// <summary>
        /// Reads the remote file's size in the background, then starts the segments. A paused
        /// download starts over.
        /// </summary>
        public void Start()
        {
            lock (stateLock)
            {
                if (!IsStopped() || state == DownloaderState.Ended) return;
                stopRequested = failed = false;
                state = DownloaderState.Preparing;
            }
            StateChanged?.Invoke(this, EventArgs.Empty);
            new Thread(Prepare) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops the running segments; the last one to stop sets Paused. Does nothing to a download
        /// that is not running.
        /// </summary>
        public void Pause()
        {
            lock (stateLock)
            {
                if (IsStopped() || state == DownloaderState.Pausing) return;
                stopRequested = true;
                state = DownloaderState.Pausing;
            }
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SetState(DownloaderState value, DownloaderState? from = null)
        {
            lock (stateLock)
            {
                if (from != null && state != from) return;
                state = value;
            }
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        private void Prepare()
        {
            try
            {
                RemoteFileInfo = GetRemoteFileInfo();
                InfoReceived?.Invoke(this, EventArgs.Empty);

                Directory.CreateDirectory(Path.GetDirectoryName(LocalFile));
                using (FileStream file = new FileStream(LocalFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                    file.SetLength(RemoteFileInfo.FileSize);

                lock (segments)
                {
                    segments.Clear();
                    foreach (CalculatedSegment calculated in new MinSizeSegmentCalculator().GetSegments(RemoteFileInfo.AcceptRanges ? segmentCount : 1, RemoteFileInfo))
                        segments.Add(new Segment(calculated.StartPosition, calculated.EndPosition));
                }
            }
            catch (Exception)
            {
                SetState(DownloaderState.EndedWithError);
                return;
            }

            SetState(DownloaderState.Prepared, DownloaderState.Preparing);
            SetState(DownloaderState.Working, DownloaderState.Prepared);
            lock (Threads)
            {
                if (stopRequested)
                {
                    SetState(DownloaderState.Paused);
                    return;
                }
                lock (segments)
                {
                    foreach (Segment segment in segments)
                        StartSegment(segment);
                }
            }
        }

        /// <summary>
        /// A ranged GET of the first byte: 206 tells the size and that ranges are accepted, 200
        /// tells the size only.
        /// </summary>
        private RemoteFileInfo GetRemoteFileInfo()
        {
            using (HttpRequestMessage request = CreateRequest(0, 0))
            using (HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                bool acceptRanges = response.StatusCode == HttpStatusCode.PartialContent;
                return new RemoteFileInfo()
                {
                    AcceptRanges = acceptRanges,
                    FileSize = acceptRanges ? response.Content.Headers.ContentRange.Length.Value : response.Content.Headers.ContentLength.Value
                };
            }
        }

        /// <summary>
        /// With the referer the CDN expects; a range only when lastByte is not below firstByte.
        /// </summary>
        private HttpRequestMessage CreateRequest(long firstByte, long lastByte)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, ResourceLocation);
            request.Headers.TryAddWithoutValidation(Globals.WEB_REQUEST_REFERER_HEADER, Globals.REFERER_URI);
            if (lastByte >= firstByte)
                request.Headers.Range = new RangeHeaderValue(firstByte, lastByte);
            return request;
        }

        /// <summary>
        /// The caller holds the Threads lock.
        /// </summary>
        private void StartSegment(Segment segment)
        {
            Thread thread = new Thread(() => RunSegment(segment)) { IsBackground = true };
            Threads.Add(thread);
            thread.Start();
        }

        /// <summary>
        /// Downloads the segment, retrying a failure up to MAX_RETRIES times. The last thread to
        /// end sets the downloader's final state.
        /// </summary>
        private void RunSegment(Segment segment)
        {
            int retries = 0;
            while (segment.Left > 0 && !stopRequested)
            {
                try
                {
                    Download(segment);
                }
                catch (SlowDownloadException)
                {
                    Reconnect(segment, 0);
                }
                catch (Exception)
                {
                    segment.State = SegmentState.Error;
                    SegmentFailed?.Invoke(this, new SegmentEventArgs(this, segment));
                    if (++retries > Globals.MAX_RETRIES)
                    {
                        failed = stopRequested = true;
                        break;
                    }
                    Reconnect(segment, Globals.RETRY_DELAY);
                }
            }

            bool last;
            lock (Threads)
            {
                if (segment.Left == 0)
                    TryStartNewSegment();
                Threads.Remove(Thread.CurrentThread);
                last = Threads.Count == 0;
            }
            if (!last) return;

            bool completed;
            lock (segments)
                completed = segments.All(item => item.Left == 0);
            SetState(completed ? DownloaderState.Ended : failed ? DownloaderState.EndedWithError : DownloaderState.Paused);
        }

        private void Reconnect(Segment segment, int delay)
        {
            SetState(DownloaderState.WaitingForReconnect, DownloaderState.Working);
            Thread.Sleep(delay);
            RestartingSegment?.Invoke(this, new SegmentEventArgs(this, segment));
            SetState(DownloaderState.Working, DownloaderState.WaitingForReconnect);
        }

        private void Download(Segment segment)
        {
            segment.State = SegmentState.Connecting;
            SegmentStarting?.Invoke(this, new SegmentEventArgs(this, segment));
            // Without ranges the server sends the whole file again, so the segment starts over.
            if (!RemoteFileInfo.AcceptRanges)
                segment.CurrentPosition = segment.StartPosition;

            using (HttpRequestMessage request = CreateRequest(segment.CurrentPosition, RemoteFileInfo.AcceptRanges ? segment.EndPosition - 1 : -1))
            using (HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
            using (Stream stream = response.EnsureSuccessStatusCode().Content.ReadAsStream())
            using (FileStream file = new FileStream(LocalFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                file.Position = segment.CurrentPosition;
                segment.State = SegmentState.Downloading;
                SegmentStarted?.Invoke(this, new SegmentEventArgs(this, segment));

                byte[] buffer = new byte[Globals.BYTES_IN_DOWNLOAD_CACHE];
                while (segment.Left > 0)
                {
                    if (stopRequested)
                    {
                        segment.State = SegmentState.Paused;
                        SegmentStoped?.Invoke(this, new SegmentEventArgs(this, segment));
                        return;
                    }
                    if (IsDownloadSlow && !restartedForSlowness)
                    {
                        restartedForSlowness = true;
                        throw new SlowDownloadException();
                    }

                    int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, segment.Left));
                    if (read == 0)
                        throw new IOException("The connection closed before the segment ended.");
                    file.Write(buffer, 0, read);
                    segment.Advance(read);

                    manager.LimitSpeed();
                }
                segment.State = SegmentState.Finished;
                SegmentStoped?.Invoke(this, new SegmentEventArgs(this, segment));
            }
        }

        /// <summary>
        /// Gives a thread that finished its segment the upper half of the segment with the most
        /// left, when that one needs more than MIN_SEGMENT_LEFT_TO_START_NEW_SEGMENT seconds at
        /// its rate. The caller holds the Threads lock, and the finishing thread is still in it.
        /// </summary>
        private void TryStartNewSegment()
        {
            if (!RemoteFileInfo.AcceptRanges || stopRequested || Threads.Count > segmentCount)
                return;

            lock (segments)
            {
                Segment longest = segments.Where(item => item.State == SegmentState.Downloading).OrderByDescending(item => item.Left).FirstOrDefault();
                if (segments.Count >= Globals.MAX_SEGMENTS || longest == null)
                    return;

                double rate = longest.Rate;
                long half = longest.Left / 2;
                // A split leaves the running read at least two buffers of room below the new start.
                if (rate <= 0 || longest.Left / rate < Globals.MIN_SEGMENT_LEFT_TO_START_NEW_SEGMENT
                    || half < Math.Max(Globals.MIN_SEGMENT_SIZE, 2 * Globals.BYTES_IN_DOWNLOAD_CACHE))
                    return;

                Segment segment;
                lock (longest)
                {
                    segment = new Segment(longest.CurrentPosition + half, longest.EndPosition);
                    longest.EndPosition = segment.StartPosition;
                }
                segments.Add(segment);
                StartSegment(segment);
            }
        }
    }

    /// <summary>
    /// A byte range of the file, [StartPosition, EndPosition), and how far it has come.
    /// </summary>
    public class Segment
    {
        private readonly Stopwatch rateWatch = Stopwatch.StartNew();
        private long windowBytes;

        public Segment(long startPosition, long endPosition)
        {
            StartPosition = startPosition;
            CurrentPosition = startPosition;
            EndPosition = endPosition;
        }

        public long StartPosition { get; }

        public long EndPosition { get; set; }

        public long CurrentPosition { get; set; }

        public long Transfered
        {
            get { return CurrentPosition - StartPosition; }
        }

        public long Left
        {
            get { return EndPosition - CurrentPosition; }
        }

        public SegmentState State { get; set; }

        /// <summary>
        /// Bytes per second over the current window of about a second; it falls while nothing
        /// arrives.
        /// </summary>
        public double Rate
        {
            get
            {
                lock (this)
                    return State == SegmentState.Downloading ? windowBytes / Math.Max(rateWatch.Elapsed.TotalSeconds, 0.1) : 0;
            }
        }

        public void Advance(int bytes)
        {
            lock (this)
            {
                if (rateWatch.Elapsed.TotalSeconds >= 1)
                {
                    windowBytes = 0;
                    rateWatch.Restart();
                }
                CurrentPosition += bytes;
                windowBytes += bytes;
            }
        }
    }

    public class CalculatedSegment
    {
        public CalculatedSegment(long startPosition, long endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        public long StartPosition { get; }

        public long EndPosition { get; }
    }
}

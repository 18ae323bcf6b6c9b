/*
 * Downloads a list of URLs one after another into a folder for one item, using WebClient, and
 * reports progress and outcome through events. The constructor queues the URLs and creates the
 * folder. Each Download call takes the next URL, authenticates it and starts an asynchronous
 * transfer. The completion handler then calls Download again, so the queue drains file by file
 * until an empty queue raises Completed. A cancel deletes the whole folder and raises Cancelled,
 * while an error deletes only the file in progress and raises Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Net;
using System.IO;

using zenlavio.Model;
using zenlavio.Utility;
using zenlavio.Network.Model;

namespace zenlavio.Network
{
    public class FileDownloader
    {
        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;
        public event EventHandler TotalBytesReceived;
        public event EventHandler Completed;
        public event EventHandler Cancelled;
        public event EventHandler Error;

        /// <summary>
        /// This class only reads it, to skip cancelling; it is set from outside once the download
        /// is over.
        /// </summary>
        public bool DownloadEnded { get; set; }
        
        private string uri;

        public string DownloadFolderPath
        {
            get { return downloadFolderPath; }
        }
        private string downloadFolderPath;
        
        private string downloadFilePath;

        private ResponseKeepingWebClient client;

        /// <summary>
        /// Keeps the response it reads, so that a cancel can close it: CancelAsync alone does not
        /// stop a response that is already being read.
        /// </summary>
        private class ResponseKeepingWebClient : WebClient
        {
            /// <summary>
            /// Null until the client has obtained a response.
            /// </summary>
            public WebResponse Response { get; private set; }

            protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
            {
                return Response = base.GetWebResponse(request, result);
            }
        }

        private Queue<string> downloadUris = new Queue<string>();

        /// <summary>
        /// The folder is DataSaveFolder/PackageId/app for an app item and DataSaveFolder/Id/video
        /// otherwise, so apps and videos land in separate subfolders.
        /// </summary>
        public FileDownloader(FileDownloadManager fileDownloadManager, IEnumerable<string> urls)
        {
            foreach (var uri in urls)
                downloadUris.Enqueue(uri);

            if (fileDownloadManager.IsModelItemApp())
                downloadFolderPath = System.IO.Path.Combine(fileDownloadManager.DataSaveFolder, (fileDownloadManager.ModelItem as AppItem).PackageId, "app");
            else
                downloadFolderPath = System.IO.Path.Combine(fileDownloadManager.DataSaveFolder, (fileDownloadManager.ModelItem as VideoItem).Id, "video");

            if (!System.IO.Directory.Exists(downloadFolderPath)) { System.IO.Directory.CreateDirectory(downloadFolderPath); }
        }

        public void Download()
        {
            if (downloadUris.Any())
            {
                // Raised before each file, including the first, which marks the boundary between
                // files for listeners.
                if (TotalBytesReceived != null)
                    TotalBytesReceived(this, System.EventArgs.Empty);

                client = new ResponseKeepingWebClient();
                client.Headers.Add(Constants.Globals.WEB_REQUEST_REFERER_HEADER, Constants.Globals.REFERER_URI);

                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                
                // The URL is dequeued before authentication, so if authentication fails it is lost
                // together with the rest of the cleared queue.
                uri = downloadUris.Dequeue();
                downloadFilePath = System.IO.Path.Combine(downloadFolderPath, UrlHelper.GetFileName(uri));

                var authenticatedUri = UrlHelper.GetAuthenticationUrl(uri, true);
                if (authenticatedUri == null)
                {
                    // Clearing the queue ends the chain, so nothing more is fetched after an
                    // authentication failure.
                    downloadUris.Clear();
                    OnError(EventArgs.Empty);

                    return;
                }

                // Returns at once; the outcome arrives in client_DownloadFileCompleted. Example
                // with URLs a and b: a finishes and Download starts b; b finishes and Download
                // finds the queue empty, so it raises Completed.
                client.DownloadFileAsync(new Uri(authenticatedUri), downloadFilePath);
            }
            else
            {
                if (Completed != null)
                    Completed(this, System.EventArgs.Empty);
            }
        }

        public void CancelDownload()
        {
            // Cancelling makes DownloadFileCompleted report Cancelled, which leads to OnCancelled;
            // closing the response ends the transfer at once.
            if (!DownloadEnded)
            {
                client.CancelAsync();
                client.Response?.Close();
            }
        }

        /// <summary>
        /// Cancellation is checked before Error, so a cancel that also carries an error is reported
        /// only as Cancelled.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
                OnCancelled(e);
            else if (e.Error != null)
                OnError(e);
            else
                Download();
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, e);
        }

        private void OnCancelled(System.EventArgs e)
        {
            // Deletes the entire item folder with every file in it, not just the partial one.
            if (Directory.Exists(downloadFolderPath))
            {
                DirectoryInfo downDirInfo = new DirectoryInfo(downloadFolderPath);
                downDirInfo.Delete(true);
            }

            if (Cancelled != null)
                Cancelled(this, e);
        }

        private void OnError(System.EventArgs e)
        {
            // Only the current file is removed; files finished earlier in the queue stay on disk.
            if (File.Exists(downloadFilePath)) { File.Delete(downloadFilePath); }

            if (Error != null)
                Error(this, e);
        }
    }
}

/*
 * Tests the application's helpers and controllers against the local server that StubServer starts
 * and whose address it writes into Globals. They cover plain requests that return null on error,
 * sign-in with keep-running and traffic, an upload read back through the signed CDN, publishing an
 * app with a version and expansion files, and segmented, speed-limited and cancelled downloads.
 * Objects whose constructors need the window or images are made with GetUninitializedObject and
 * given only the fields each path reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using zenlavio.Constants;
using zenlavio.Controller;
using zenlavio.Cos;
using zenlavio.Model;
using zenlavio.Network;
using zenlavio.Utility;

namespace zenlavio.Tests
{
    /// <summary>
    /// Shares the one StubServer fixture of this collection, which is built before any test here
    /// runs; xUnit runs a collection's tests one at a time, and that matters because Globals is
    /// changed in place.
    /// </summary>
    [Collection("stub server")]
    public class ServerTests
    {
        /// <summary>
        /// Used instead of WebHelper where a test needs raw status codes or bytes, since WebHelper
        /// turns errors into null.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        private static byte[] DownloadFromCdn(string path)
        {
            // Signs the path and fetches it; a refused request throws out of Result rather than
            // returning null.
            return client.GetByteArrayAsync(UrlHelper.GetAuthenticationUrl(path, true)).Result;
        }

        private static async Task<bool> Eventually(Func<bool> condition)
        {
            // Polls every 100 ms, at most 100 times (about 10 seconds), then checks once more; a
            // condition that is true on the third check returns after roughly 200 ms.
            for (int i = 0; i < 100 && !condition(); i++)
                await Task.Delay(100);
            return condition();
        }

        [Fact]
        public void WebHelperGivesTheBodyOrNullOnAnHttpError()
        {
            Assert.Contains("com.example.chess", WebHelper.DownloadResource(Globals.GET_APP_BY_ID_URI_ABSOLUTE_PATH + "a2", null, null));
            // An unknown id gets an error status, which WebHelper reports as null; a token the
            // server rejects gets the same null.
            Assert.Null(WebHelper.DownloadResource(Globals.GET_APP_BY_ID_URI_ABSOLUTE_PATH + "missing", null, null));
            Assert.Null(WebHelper.SendRequest(Globals.UPDATE_TRAFFIC_URI_ABSOLUTE_PATH + "u1", Globals.WEB_REQUEST_METHOD_PUT, Globals.WEB_FORM_ENCODING_TYPE_URLENCODED, "traffic=1", "not-a-token"));
        }

        [Fact]
        public async Task SignInKeepsRunningAndAccountsTrafficUntilSignOut()
        {
            UserController user = new UserController();
            // A wrong password fails and leaves the server's message in Message.
            Assert.False(user.Authenticate("tester@example.com", "wrong"));
            Assert.Equal("密码错误！", user.Message);
            // The + and & in this password must reach the server unaltered for it to authenticate.
            Assert.True(new UserController().Authenticate("guest@example.com", "p+ss&1"));

            Assert.True(user.Authenticate("tester@example.com", "secret"));
            Assert.Equal("u1", user.User.Id);
            // Authenticate must succeed first, since Login takes User.Email from it.
            Assert.True(user.Login(user.User.Email, "true", "test-machine"));
            user.InitSocket();
            user.StartKeepRunningTimer();
            // Reads the user list with the session token and picks u1; each call fetches afresh.
            Func<JToken> me = () => JArray.Parse(WebHelper.DownloadResource(Globals.GET_USERS_URI_ABSOLUTE_PATH, user.Token, null)).First(item => (string)item["id"] == "u1");
            // lastKeepRunning appears once the timer has reported at least once.
            Assert.True(await Eventually(() => me()["lastKeepRunning"] != null));
            Assert.True((bool)me()["running"]);

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE, 12345.5 prints as 12345,5, so the round trip shows the value is sent
            // and read independently of culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                user.UpdateTraffic(user.User.Id, 12345.5);
                Assert.True(user.GetTraffic(user.User.Id));
                Assert.Equal(12345.5, user.User.Traffic);
            }
            finally
            {
                // Restored in finally so a failed assertion cannot leave de-DE in place for later
                // tests.
                CultureInfo.CurrentCulture = culture;
            }

            user.StopKeepRunningTimer();
            user.StopRunning();
            Assert.True(user.Logout(user.User.Email, "false"));
            // After logout the same user can no longer fetch traffic.
            Assert.False(user.GetTraffic(user.User.Id));
        }

        [Fact]
        public async Task UploadStoresTheFileThatTheCdnThenServes()
        {
            string file = Path.GetTempFileName();
            // 2,500,000 bytes, over 2 MiB, come from seed 1, so every run uploads the same
            // content.
            byte[] bytes = new byte[2_500_000];
            new Random(1).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            string cosPath = CosHelper.GetApkCosPath("1.0", "upload.apk");
            var progress = new List<(long, long)>();
            bool succeeded = false, failed = false;

            var task = CosManager.GetInstance().CreateUploadTask("raltetia", cosPath, file, (completed, total) => progress.Add((completed, total)));
            await CosManager.GetInstance().AdvancedUploadAsync(task, () => succeeded = true, () => failed = true);

            Assert.True(succeeded && !failed);
            // The last progress report must be (total, total), here 2,500,000 of 2,500,000.
            Assert.Equal((bytes.Length, bytes.Length), progress.Last());
            Assert.Equal(bytes, DownloadFromCdn("/" + cosPath));

            task = CosManager.GetInstance().CreateUploadTask("raltetia", "apps/missing.apk", file + ".missing", null);
            // The source file does not exist. The success callback here would set succeeded to
            // false, so succeeded staying true while failed turns true shows that only the failure
            // callback ran.
            await CosManager.GetInstance().AdvancedUploadAsync(task, () => succeeded = false, () => failed = true);
            Assert.True(succeeded && failed);
        }

        [Fact]
        public void CdnServesSignedUrlsOnly()
        {
            string url = UrlHelper.GetAuthenticationUrl("/videos/ocean/ocean.mp4", true);
            // ocean.mp4 is 2,097,152 bytes, 2 MiB.
            Assert.Equal(2097152, client.GetByteArrayAsync(url).Result.Length);

            // The sign is the 32 hex characters of an MD5; reversed, it no longer matches.
            string sign = url.Split("sign=")[1].Substring(0, 32);
            string tampered = url.Replace(sign, new string(sign.Reverse().ToArray()));
            Assert.Equal(HttpStatusCode.Forbidden, client.GetAsync(tampered).Result.StatusCode);
            // Keeping the sign but changing the file name is refused too, since the path is part
            // of what is signed.
            Assert.Equal(HttpStatusCode.Forbidden, client.GetAsync(url.Replace("ocean.mp4", "other.mp4")).Result.StatusCode);
        }

        [Fact]
        public void AnAppAndItsVersionAndObbFilesWithFormCharactersInTheirNamesArePublished()
        {
            // The constructor takes images, which do not load here.
            var app = (AppItem)RuntimeHelpers.GetUninitializedObject(typeof(AppItem));
            (app.PackageId, app.Name, app.ChineseName, app.AppType, app.Source) = ("com.example.tomjerry", "Tom & Jerry+", "猫和老鼠", "game", "free");
            (app.LogoUri, app.IconUri, app.Status, app.Uploader, app.Versions) = ("/apps/x/logo.jpg?a=1&b=2", "/apps/x/icon.png", "reviewing", "u1", new List<VersionItem>());
            // AddApp returns the id the server assigned. The names carry & and +, and LogoUri a
            // query, and all must come back verbatim.
            app.Id = AppController.GetInstance().AddApp(app);
            // After the update the published ChineseName must be the new value, & and + included.
            app.ChineseName = "猫 & 鼠+";
            Assert.True(AppController.GetInstance().UpdateAppMetaData(app));

            string apkUri = "/" + CosHelper.GetApkCosPath("10.0+b2", "Tom & Jerry+.apk");
            var version = new VersionItem("10", "10.0+b2", null, "1MB", apkUri, new List<ExpansionItem>(), DateTime.UtcNow.ToString("o"), false);
            Assert.True(AppController.GetInstance().AddVersion(version, app.Id));
            var obbs = new List<ExpansionItem> { new ExpansionItem("a&b.obb", "1KB", "/apps/x/a&b.obb"), new ExpansionItem("c+d.obb", "2KB", "/apps/x/c+d.obb") };
            // Two expansions go in as one batch and a third alone; the published list keeps that
            // order.
            Assert.True(AppController.GetInstance().BatchAddExpansions(obbs, app.Id, "10"));
            Assert.True(AppController.GetInstance().AddExpansion(new ExpansionItem("main.10.Tom & Jerry+.obb", "3KB", "/apps/x/main.10.Tom & Jerry+.obb"), app.Id, "10"));

            JObject published = JObject.Parse(WebHelper.DownloadResource(Globals.GET_APP_BY_ID_URI_ABSOLUTE_PATH + app.Id, null, null));
            Assert.Equal(("Tom & Jerry+", "猫 & 鼠+", "/apps/x/logo.jpg?a=1&b=2"), ((string)published["name"], (string)published["chineseName"], (string)published["logoUri"]));
            JToken added = published["versions"].Single(item => (string)item["versionCode"] == "10");
            Assert.Equal(("10.0+b2", apkUri), ((string)added["versionName"], (string)added["apkUri"]));
            Assert.Equal(new[] { "a&b.obb", "c+d.obb", "main.10.Tom & Jerry+.obb" }, added["expansions"].Select(item => (string)item["name"]));
            Assert.Equal(new[] { "/apps/x/a&b.obb", "/apps/x/c+d.obb", "/apps/x/main.10.Tom & Jerry+.obb" }, added["expansions"].Select(item => (string)item["uri"]));
        }

        /// <summary>
        /// A manager as far as its downloaders need one: the lock, the list and the limiter. Its
        /// constructor needs the main window, which does not run here.
        /// </summary>
        private static (SegmentsDownloadManager, SegmentsDownloader, TaskCompletionSource<DownloaderState>) NewDownload(string path, int segments, bool hasSpeedLimit, string localFile)
        {
            // The constructor is skipped, so only the three private fields set below exist;
            // renaming any of them makes GetField return null and this helper throw.
            var manager = (SegmentsDownloadManager)RuntimeHelpers.GetUninitializedObject(typeof(SegmentsDownloadManager));
            void Set(string name, object value) => typeof(SegmentsDownloadManager).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(manager, value);
            var downloaders = new List<SegmentsDownloader>();
            Set("downloadManagerSync", new ReaderWriterObjectLocker());
            Set("downloaders", downloaders);
            Set("speedLimiter", new SpeedLimiter(manager, hasSpeedLimit));

            // Falls back to the unsigned path when no signing key can be had.
            var downloader = new SegmentsDownloader(manager, UrlHelper.GetAuthenticationUrl(path, true) ?? path, localFile, segments);
            downloaders.Add(downloader);
            var ended = new TaskCompletionSource<DownloaderState>();
            downloader.StateChanged += (sender, e) =>
            {
                // Paused counts as an end here so the pause test can await it; TrySetResult
                // ignores later state changes.
                if (downloader.State == DownloaderState.Ended || downloader.State == DownloaderState.EndedWithError || downloader.State == DownloaderState.Paused)
                    ended.TrySetResult(downloader.State);
            };
            return (manager, downloader, ended);
        }

        [Fact]
        public async Task SegmentedDownloadWritesEveryRangeIntoTheFile()
        {
            string path = "/apps/skyrace/v1.1.0/com.example.skyrace.apk";
            string localFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "com.example.skyrace.apk");
            var (_, downloader, ended) = NewDownload(path, 4, false, localFile);
            downloader.Start();

            Assert.Equal(DownloaderState.Ended, await ended.Task.WaitAsync(TimeSpan.FromSeconds(60)));
            Assert.True(downloader.RemoteFileInfo.AcceptRanges);
            // 3,145,728 bytes (3 MiB) arrive across the four segments, and the file must equal a
            // fresh whole download.
            Assert.Equal(3145728, downloader.Transfered);
            Assert.Equal(DownloadFromCdn(path), File.ReadAllBytes(localFile));
        }

        [Fact]
        public async Task SpeedLimitedDownloadPausesAndARefusedUrlEndsWithError()
        {
            string localFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "ocean.mp4");
            var (manager, downloader, ended) = NewDownload("/videos/ocean/ocean.mp4", 1, true, localFile);
            downloader.Start();
            // Waiting for the first bytes keeps connection setup out of the one-second window.
            Assert.True(await Eventually(() => downloader.Transfered > 0));
            await Task.Delay(1000);
            // Unlimited, the 2 MB file would be done by now; at 640 KB/s it takes over 3 seconds.
            Assert.InRange(downloader.Transfered, 1, 2097151);
            // Pause must end in Paused and leave the downloader stopped.
            downloader.Pause();
            Assert.Equal(DownloaderState.Paused, await ended.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.True(downloader.IsStopped());

            (_, downloader, ended) = NewDownload("/videos/ocean/ocean.mp4", 1, false, localFile);
            // The signed URL ends with &t= and the time, so appending 0 multiplies the timestamp
            // by ten; the sign no longer matches, the CDN refuses, and the download ends with
            // error.
            downloader.ResourceLocation += "0";
            downloader.Start();
            Assert.Equal(DownloaderState.EndedWithError, await ended.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public async Task CancelledFileDownloadEndsAtOnceAndRemovesItsFolder()
        {
            // A CDN that sends the first 4 KB of a 1 MB file and then holds the connection open.
            var cdn = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS pick a free port, read back from LocalEndpoint.
            cdn.Start();
            string cdnDomain = Globals.CDN_DOMAIN_URI;
            // CDN_DOMAIN_URI is a shared static; the finally restores it so later tests reach the
            // local server again.
            Globals.CDN_DOMAIN_URI = "http://127.0.0.1:" + ((IPEndPoint)cdn.LocalEndpoint).Port;
            try
            {
                var manager = (FileDownloadManager)RuntimeHelpers.GetUninitializedObject(typeof(FileDownloadManager));
                manager.ModelItem = (VideoItem)RuntimeHelpers.GetUninitializedObject(typeof(VideoItem));
                manager.ModelItem.Id = Guid.NewGuid().ToString("N");
                var downloader = new FileDownloader(manager, new[] { "/videos/slow/slow.mp4" });
                var firstBytes = new TaskCompletionSource();
                var cancelled = new TaskCompletionSource();
                // Any received byte shows the response is flowing before the cancel is sent.
                downloader.ProgressChanged += (sender, e) => { if (e.BytesReceived > 0) firstBytes.TrySetResult(); };
                downloader.Cancelled += (sender, e) => cancelled.TrySetResult();
                downloader.Download();

                using TcpClient connection = await cdn.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(30));
                // Content-Length promises 1,048,576 bytes but only 4,096 follow and the socket
                // stays open, so the download can end only by cancelling.
                await connection.GetStream().WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1048576\r\n\r\n").Concat(new byte[4096]).ToArray());
                await firstBytes.Task.WaitAsync(TimeSpan.FromSeconds(30));
                downloader.CancelDownload();

                // Cancelled must fire within 10 seconds even though the read is still waiting on
                // the open connection.
                await cancelled.Task.WaitAsync(TimeSpan.FromSeconds(10));
                Assert.False(Directory.Exists(downloader.DownloadFolderPath));
            }
            finally
            {
                Globals.CDN_DOMAIN_URI = cdnDomain;
                cdn.Stop();
            }
        }
    }
}

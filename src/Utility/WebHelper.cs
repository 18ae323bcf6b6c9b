using Flurl.Http;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using zenlavio.Network.Model;
using static zenlavio.Constants.Globals;

namespace zenlavio.Utility {
    /// <summary>
    /// Requests to the servers. Each returns the response body, or null when the request fails
    /// or the server answers with an error status.
    /// </summary>
    public class WebHelper {
        /// <summary>
        /// A GET request, through the given proxy when there is one.
        /// </summary>
        public static string DownloadResource(string uri, string token, Proxy proxy) {
            return Send(uri, WEB_REQUEST_METHOD_GET, null, token, proxy);
        }

        public static string SendRequest(string uri, string method, string contentType, string body, string token) {
            StringContent content = new StringContent(body ?? string.Empty, Encoding.UTF8);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            return Send(uri, method, content, token, null);
        }

        public static string DeleteResource(string uri, string token) {
            return Send(uri, WEB_REQUEST_METHOD_DELETE, null, token, null);
        }

        /// <summary>
        /// The catalogue's icon of a package: the API server names its CDN path.
        /// </summary>
        public static BitmapSource GetAppIcon(string packageId) {
            string iconUri = DownloadResource(Flurl.Url.Combine(APP_ICON_URI_PREFIX, packageId), null, null);
            if (string.IsNullOrWhiteSpace(iconUri)) return null;
            return ImageHelper.GetImage(iconUri.Trim().Trim('"'), packageId, DEFAULT_ICON_WITH_JPG_EXTENTION_NAME, true, true, false);
        }

        private static string Send(string uri, string method, HttpContent content, string token, Proxy proxy) {
            try {
                IFlurlRequest request = proxy == null
                    ? new FlurlRequest(uri)
                    : new FlurlClient(new HttpClient(new HttpClientHandler {
                        Proxy = new WebProxy(proxy.Hostname, proxy.Port) { Credentials = new NetworkCredential(proxy.Username, proxy.Password) }
                    })).Request(uri);
                if (token != null) request.WithHeader(WEB_REQUEST_TOKEN_HEADER, token);
                // Run off the caller's context, so a UI thread that waits here cannot deadlock.
                return Task.Run(() => request.SendAsync(new HttpMethod(method), content).ReceiveString()).GetAwaiter().GetResult();
            } catch (Exception) {
                return null;
            }
        }
    }
}

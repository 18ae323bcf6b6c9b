using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using static zenlavio.Constants.Globals;

namespace zenlavio.Utility {
    public class UrlHelper {
        /// <summary>
        /// The file name a URL or CDN path ends in, without its query.
        /// </summary>
        public static string GetFileName(string uri) {
            return Uri.UnescapeDataString(Path.GetFileName(uri.Split('?', '#')[0]));
        }

        /// <summary>
        /// Signs a CDN path with the key the API server hands out: sign is the MD5 of key, path
        /// and the Unix time t. With withDomain the result is a full URL on CDN_DOMAIN_URI.
        /// Returns null when the key cannot be had.
        /// </summary>
        public static string GetAuthenticationUrl(string uri, bool withDomain) {
            string key = WebHelper.DownloadResource(GET_URL_AUTH_KEY_URI_ABSOLUTE_PATH, null, null);
            if (uri == null || string.IsNullOrWhiteSpace(key)) return null;
            string path = "/" + uri.TrimStart('/');
            long time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(key.Trim() + path + time)));
            return (withDomain ? Flurl.Url.Combine(CDN_DOMAIN_URI, path) : path) + "?sign=" + sign + "&t=" + time;
        }
    }
}

// Stand-in for the cloud storage SDK (namespace COSXML), which NuGet does not serve here. It holds
// only what zenlavio.Cos.CosManager calls, and uploads for real: a local file goes in 1 MiB chunks,
// each a signed PUT, to the storage of stubs/server, with progress after every chunk.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using COSXML.Callback;
using COSXML.Transfer;

namespace COSXML.Callback
{
    public delegate void OnProgressCallback(long completed, long total);
}

namespace COSXML.Transfer
{
    public class COSXMLUploadTask
    {
        public COSXMLUploadTask(string bucket, string cosPath, string srcPath)
        {
            Bucket = bucket;
            CosPath = cosPath;
            SrcPath = srcPath;
        }

        public string Bucket { get; }
        public string CosPath { get; }
        public string SrcPath { get; }
        public OnProgressCallback ProgressCallback { get; set; }
    }
}

namespace COSXML
{
    public class CosXmlServer
    {
        private const int ChunkSize = 1 << 20;
        private static readonly HttpClient client = new HttpClient();
        private readonly string endpoint, secretId, secretKey, sessionToken;

        public CosXmlServer(string endpoint, string secretId, string secretKey, string sessionToken)
        {
            this.endpoint = endpoint.TrimEnd('/');
            this.secretId = secretId;
            this.secretKey = secretKey;
            this.sessionToken = sessionToken;
        }

        /// <summary>
        /// Each chunk names its offset; the storage appends it. Throws when the file cannot be
        /// read or the storage refuses a chunk.
        /// </summary>
        public async Task UploadAsync(COSXMLUploadTask task)
        {
            using FileStream file = File.OpenRead(task.SrcPath);
            string path = "/" + task.Bucket + "/" + task.CosPath;
            string escapedPath = string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
            long total = file.Length, completed = 0;
            byte[] buffer = new byte[ChunkSize];
            do
            {
                int read = await file.ReadAtLeastAsync(buffer, ChunkSize, false);
                byte[] signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(secretKey), Encoding.UTF8.GetBytes("PUT\n" + path + "\n" + completed));
                using var request = new HttpRequestMessage(HttpMethod.Put, endpoint + escapedPath + "?offset=" + completed);
                request.Content = new ByteArrayContent(buffer, 0, read);
                request.Headers.Add("x-cos-security-token", sessionToken);
                request.Headers.TryAddWithoutValidation("Authorization", secretId + ":" + Convert.ToHexStringLower(signature));
                using HttpResponseMessage response = await client.SendAsync(request);
                response.EnsureSuccessStatusCode();
                completed += read;
                if (total > 0)
                    task.ProgressCallback?.Invoke(completed, total);
            }
            while (completed < total);
        }
    }
}

/*
 * Uploads a local file to cloud storage. A caller builds a COSXMLUploadTask, optionally keeping it
 * in the shared UploadVideoTask slot, then passes it to AdvancedUploadAsync. That method fetches
 * temporary credentials from the API server as JSON on the thread pool, builds a CosXmlServer from
 * them and awaits the upload. It reports the outcome through one of the two callbacks.
 */
using COSXML;
using COSXML.Callback;
using COSXML.Transfer;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using zenlavio.Utility;
using static zenlavio.Constants.Globals;

namespace zenlavio.Cos
{
    /// <summary>
    /// Uploads to cloud storage with temporary credentials from the API server.
    /// </summary>
    public class CosManager
    {
        public static CosManager instance = null;

        public static CosManager GetInstance()
        {
            if (instance == null)
            {
                instance = new CosManager();
                return instance;
            }
            else return instance;
        }

        public COSXMLUploadTask UploadVideoTask { get; set; }

        public COSXMLUploadTask CreateUploadTask(string bucket, string cosPath, string localFile, OnProgressCallback progressCallback)
        {
            return new COSXMLUploadTask(bucket, cosPath, localFile) { ProgressCallback = progressCallback };
        }

        public void SetUploadVideoTask(string bucket, string cosPath, string localFile, OnProgressCallback progressCallback)
        {
            // Replaces whatever task was in the slot; the earlier task is not cancelled here.
            UploadVideoTask = CreateUploadTask(bucket, cosPath, localFile, progressCallback);
        }

        /// <summary>
        /// Calls successCallback once the whole file is stored, failCallback when the credentials
        /// or the upload fail.
        /// </summary>
        public async Task AdvancedUploadAsync(COSXMLUploadTask task, Action successCallback, Action failCallback)
        {
            try
            {
                // The credential request and its parsing sit inside the try, so a network error or
                // bad JSON reaches failCallback just like a failed upload.
                string response = await Task.Run(() => WebHelper.DownloadResource(GET_STS_SECRET_URI_ABSOLUTE_PATH, null, null));
                StsDataStructure sts = JsonConvert.DeserializeObject<StsDataStructure>(response);
                await new CosXmlServer(sts.endpoint, sts.tmpSecretId, sts.tmpSecretKey, sts.sessionToken).UploadAsync(task);
            }
            catch (Exception)
            {
                failCallback();
                return;
            }
            // Called outside the try, so an exception thrown by successCallback reaches the caller
            // rather than also running failCallback.
            successCallback();
        }

        private class StsDataStructure
        {
            public string endpoint { get; set; }
            public string tmpSecretId { get; set; }
            public string tmpSecretKey { get; set; }
            public string sessionToken { get; set; }
        }
    }
}

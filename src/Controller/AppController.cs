/*
 * Fetches the app catalog from a web service, keeps it in memory, and sends app, version and
 * expansion changes back to the same service. InitAppItems fills AppItems or hands each item to a
 * callback, and InitAppImages then loads logos for the items in AppItems. Filter and Search
 * rebuild FilterItems from AppItems for display. Each write method copies model objects into plain
 * data structures and encodes them as URL-encoded form fields, with nested lists sent as escaped
 * JSON. Every method that calls WebHelper treats a null reply as failure or no result.
 */
using Newtonsoft.Json;
using zenlavio.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using static zenlavio.Constants.Globals;

namespace zenlavio.Controller
{
    public class AppController
    {
        /// <summary>
        /// Holds the shared instance created on the first GetInstance call; the public constructor
        /// can still create separate instances that do not share AppItems.
        /// </summary>
        public static AppController instance = null;

        public static AppController GetInstance()
        {
            if (instance == null)
            {
                instance = new AppController();
                return instance;
            }
            else return instance;
        }

        /// <summary>
        /// Holds the full catalog filled by InitAppItems; Filter and Search read it but never
        /// change it.
        /// </summary>
        public List<AppItem> AppItems { get; set; }
        public AppItem CurrentModelItem { get; set; }
        /// <summary>
        /// Rebuilt in place by Filter and Search with Clear and Add, so bound views receive change
        /// notifications instead of a new collection.
        /// </summary>
        public ObservableCollection<AppItem> FilterItems { get; set; }

        public AppController()
        {
            AppItems = new List<AppItem>();
            FilterItems = new ObservableCollection<AppItem>();
        }

        /**
         * Init all approved apps info
         */
        public void InitAppItems(Action<AppItem> addAppItemInUIContext)
        {
            // When the download yields null, nothing is added and the method returns quietly;
            // otherwise the reply must be a JSON array of app records.
            string result = Utility.WebHelper.DownloadResource(GET_APPROVED_APPS_URI_ABSOLUTE_PATH, null, null);
            if (result != null)
            {
                AppItem.AppDataStructure[] dataItems = JsonConvert.DeserializeObject<AppItem.AppDataStructure[]>(result);
                // Records are converted in parallel, so neither the order of the items nor the
                // order of the callbacks follows the reply. With a callback, each item goes only
                // to the callback, which runs on the worker threads, and AppItems is left
                // unchanged. Without a callback, AppItems is filled under a lock because List<T>
                // is not safe for concurrent Add.
                Parallel.ForEach(dataItems, dataItem =>
                {
                    AppItem item = Utility.AppHelper.GetAppItem(dataItem, false, false, false);
                    if (addAppItemInUIContext != null) addAppItemInUIContext(item);
                    else lock (AppItems) AppItems.Add(item);
                });
            }
        }

        /// <summary>
        /// Loads each logo in parallel from its LogoUri and Id, passing the default logo name
        /// constant, and each worker writes only its own item's Logo. Only items already in
        /// AppItems are covered, so items handed to the InitAppItems callback get no logo here.
        /// </summary>
        public void InitAppImages()
        {
            Parallel.ForEach(AppItems, item => {
                item.Logo = Utility.ImageHelper.GetImage(item.LogoUri, item.Id, DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME, true, true, true);
            });
        }

        /// <summary>
        /// SOURCE_ALL sorts by ChineseName in ascending order. Three literal keys sort in
        /// descending order: newestpublish by CreationDate, latestupdate by UpdateDate and
        /// downloads by Downloads. The keys are compared with ordinal Equals, so case matters.
        /// </summary>
        public void Filter(string source)
        {
            FilterItems.Clear();
            if (source.Equals(SOURCE_ALL))
            {
                foreach (AppItem item in AppItems.OrderBy(app => app.ChineseName).ToList())
                    FilterItems.Add(item);
            }
            else if (source.Equals("newestpublish")) 
            { 
                foreach (AppItem item in AppItems.OrderByDescending(app => app.CreationDate).ToList())
                    FilterItems.Add(item);
            }
            else if (source.Equals("latestupdate")) 
            { 
                foreach (AppItem item in AppItems.OrderByDescending(app => app.UpdateDate).ToList())
                    FilterItems.Add(item);
            }
            else if (source.Equals("downloads"))
            { 
                foreach (AppItem item in AppItems.OrderByDescending(app => app.Downloads).ToList())
                    FilterItems.Add(item);
            }
            else
            {
                // Any other value filters by substring on the lowercased Source. The argument
                // itself is not lowercased, so "abc" matches a Source of "ABCStore" while "ABC"
                // matches nothing. An empty string matches every item.
                List<AppItem> sortedItems = new List<AppItem>();
                foreach (AppItem item in AppItems)
                    if (item.Source.ToLower().Contains(source))
                        sortedItems.Add(item);
                // Comparing b to a gives descending order. List.Sort is not stable, so items with
                // equal Downloads may come out in any order.
                sortedItems.Sort((a, b) => b.Downloads.CompareTo(a.Downloads));
                foreach (AppItem item in sortedItems)
                    FilterItems.Add(item);
            }
        }

        /// <summary>
        /// Does a case-insensitive substring search over PackageId, Name and ChineseName. Matching
        /// items keep their AppItems order and no sort is applied. An empty keyword matches every
        /// item, and clearing first replaces any earlier Filter result.
        /// </summary>
        public void Search(string keyword)
        {
            FilterItems.Clear();
            foreach (AppItem item in AppItems)
            {
                if (item.PackageId.ToLower().Contains(keyword.ToLower()) ||
                    item.Name.ToLower().Contains(keyword.ToLower()) ||
                    item.ChineseName.ToLower().Contains(keyword.ToLower()))
                {
                    FilterItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Sends a PUT with the item's id and adds one to the local Downloads only when the reply's
        /// Status equals the success constant. A null reply or any other status returns false and
        /// leaves the count unchanged.
        /// </summary>
        public bool IncrementAppDownload(MainWindow mainWindow, DownloadableItem item)
        {
            string requestUri = INCREMENT_APP_DOWNLOAD_ABSOLUTE_PATH;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            string requestBody = "id=" + item.Id;
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                DownloadDataStructure responseResult = JsonConvert.DeserializeObject<DownloadDataStructure>(response);
                if (responseResult.Status.Equals(RESPONSE_STATUS_SUCCESS))
                {
                    item.Downloads++;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The id is appended directly to the path. Conversion passes true for all three GetAppItem
        /// flags, where InitAppItems passes false, and the method returns null when the download
        /// yields null.
        /// </summary>
        public AppItem GetApp(string id)
        {
            string result = Utility.WebHelper.DownloadResource(GET_APP_BY_ID_URI_ABSOLUTE_PATH + id, null, null);
            if (result != null)
            {
                AppItem.AppDataStructure appResult = JsonConvert.DeserializeObject<AppItem.AppDataStructure>(result);
                AppItem appItem = Utility.AppHelper.GetAppItem(appResult, true, true, true);
                return appItem;
            }
            return null;
        }

        /// <summary>
        /// Places id and updateDate as path segments. A literal "no update" reply and a null
        /// download both return null, so the caller cannot tell which of the two happened.
        /// </summary>
        public AppItem GetLatestApp(string id, string updateDate)
        {
            string result = Utility.WebHelper.DownloadResource(GET_LATEST_APP_BY_ID_URI_ABSOLUTE_PATH + id + "/" + updateDate, null, null);
            if (result != null && result != "no update")
            {
                AppItem.AppDataStructure appResult = JsonConvert.DeserializeObject<AppItem.AppDataStructure>(result);
                AppItem appItem = Utility.AppHelper.GetAppItem(appResult, true, true, true);
                return appItem;
            }
            return null;
        }

        /// <summary>
        /// Copies every version and its expansions into data structures, keeping list order, so the
        /// whole app is created in one request.
        /// </summary>
        public string AddApp(AppItem item)
        {
            string requestUri = ADD_APP_URI_ABSOLUTE_PATH;
            string requestMethod = WEB_REQUEST_METHOD_POST;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            VersionItem.VersionDataStructure[] versions = new VersionItem.VersionDataStructure[item.Versions.Count];
            for (int i = 0; i < item.Versions.Count; i++)
            {
                versions[i] = new VersionItem.VersionDataStructure()
                {
                    versionCode = item.Versions[i].VersionCode,
                    versionName = item.Versions[i].VersionName,
                    compatibility = item.Versions[i].Compatibility,
                    apkSize = item.Versions[i].ApkSize,
                    apkUri = item.Versions[i].ApkUri,
                    isActive = item.Versions[i].IsActive
                };
                versions[i].expansions = new ExpansionItem.ExpansionDataStructure[item.Versions[i].Expansions.Count];
                for (int j = 0; j < item.Versions[i].Expansions.Count; j++)
                {
                    versions[i].expansions[j] = new ExpansionItem.ExpansionDataStructure()
                    {
                        name = item.Versions[i].Expansions[j].Name,
                        size = item.Versions[i].Expansions[j].Size,
                        uri = item.Versions[i].Expansions[j].Uri
                    };
                }
            }

            // Each text field is escaped on its own, and the versions array becomes JSON and then
            // one escaped form value. Downloads is a number and is sent unescaped. A null text
            // field makes EscapeDataString throw.
            string requestBody =
                "packageId=" + Uri.EscapeDataString(item.PackageId) +
                "&name=" + Uri.EscapeDataString(item.Name) +
                "&chineseName=" + Uri.EscapeDataString(item.ChineseName) +
                "&type=" + Uri.EscapeDataString(item.AppType) +
                "&source=" + Uri.EscapeDataString(item.Source) +
                "&logoUri=" + Uri.EscapeDataString(item.LogoUri) +
                "&iconUri=" + Uri.EscapeDataString(item.IconUri) +
                "&downloads=" + item.Downloads.ToString() +
                "&status=" + Uri.EscapeDataString(item.Status) +
                "&uploader=" + Uri.EscapeDataString(item.Uploader) +
                "&versions=" + Uri.EscapeDataString(JsonConvert.SerializeObject(versions));
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                if (response != RESPONSE_STATUS_ERROR)
                {
                    // The reply is the new record's id as a JSON string, so a quoted "abc" becomes
                    // abc. A null reply and an error reply both return RESPONSE_STATUS_ERROR, so
                    // callers compare the result against that constant.
                    return response.Replace("\"", string.Empty); // Result will be a ObjectId string
                }
                else return RESPONSE_STATUS_ERROR;
            }
            return RESPONSE_STATUS_ERROR;
        }

        /// <summary>
        /// Adds one version to the app with the given id, sent as a single escaped JSON field.
        /// Success means the reply's Result.Ok equals 1; any other value, or a null reply, returns
        /// false.
        /// </summary>
        public bool AddVersion(VersionItem item, string id)
        {
            string requestUri = ADD_APP_VERSION_URI_ABSOLUTE_PATH + id;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            VersionItem.VersionDataStructure version = new VersionItem.VersionDataStructure()
            {
                versionCode = item.VersionCode,
                versionName = item.VersionName,
                compatibility = item.Compatibility,
                apkSize = item.ApkSize,
                apkUri = item.ApkUri,
                isActive = item.IsActive
            };
            version.expansions = new ExpansionItem.ExpansionDataStructure[item.Expansions.Count];
            for (int i = 0; i < item.Expansions.Count; i++)
            {
                version.expansions[i] = new ExpansionItem.ExpansionDataStructure()
                {
                    name = item.Expansions[i].Name,
                    size = item.Expansions[i].Size,
                    uri = item.Expansions[i].Uri
                };
            }

            string requestBody = "version=" + Uri.EscapeDataString(JsonConvert.SerializeObject(version));
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        /// <summary>
        /// Adds one expansion under the version that id and versionCode name in the path, with
        /// success judged by the same Result.Ok check.
        /// </summary>
        public bool AddExpansion(ExpansionItem item, string id, string versionCode)
        {
            string requestUri = ADD_EXPANSION_URI_ABSOLUTE_PATH + id + "/" + versionCode;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            ExpansionItem.ExpansionDataStructure expansion = new ExpansionItem.ExpansionDataStructure()
            {
                name = item.Name,
                size = item.Size,
                uri = item.Uri
            };
            string requestBody = "expansion=" + Uri.EscapeDataString(JsonConvert.SerializeObject(expansion));
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        /// <summary>
        /// Sends all expansions in one request as a JSON array rather than one call per item; an
        /// empty list sends an empty array.
        /// </summary>
        public bool BatchAddExpansions(List<ExpansionItem> items, string id, string versionCode)
        {
            string requestUri = BATCH_ADD_EXPANSIONS_URI_ABSOLUTE_PATH + id + "/" + versionCode;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            ExpansionItem.ExpansionDataStructure[] expansions = new ExpansionItem.ExpansionDataStructure[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                expansions[i] = new ExpansionItem.ExpansionDataStructure()
                {
                    name = items[i].Name,
                    size = items[i].Size,
                    uri = items[i].Uri
                };
            }

            string requestBody = "expansions=" + Uri.EscapeDataString(JsonConvert.SerializeObject(expansions));
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the same scalar fields as AddApp but no versions field, so only app-level data
        /// goes out, addressed by item.Id in the path.
        /// </summary>
        public bool UpdateAppMetaData(AppItem item)
        {
            string requestUri = UPDATE_APP_META_DATA_BY_ID_URI_ABSOLUTE_PATH + item.Id;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            string requestBody =
                "packageId=" + Uri.EscapeDataString(item.PackageId) +
                "&name=" + Uri.EscapeDataString(item.Name) +
                "&chineseName=" + Uri.EscapeDataString(item.ChineseName) +
                "&type=" + Uri.EscapeDataString(item.AppType) +
                "&source=" + Uri.EscapeDataString(item.Source) +
                "&logoUri=" + Uri.EscapeDataString(item.LogoUri) +
                "&iconUri=" + Uri.EscapeDataString(item.IconUri) +
                "&downloads=" + item.Downloads.ToString() +
                "&status=" + Uri.EscapeDataString(item.Status) +
                "&uploader=" + Uri.EscapeDataString(item.Uploader);
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the same body as AddApp, versions included, as a PUT to the app's id, so the
        /// versions list goes along with the metadata.
        /// </summary>
        public bool UpdateFullApp(AppItem item)
        {
            string requestUri = UPDATE_FULL_APP_BY_ID_URI_ABSOLUTE_PATH + item.Id;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;
            
            VersionItem.VersionDataStructure[] versions = new VersionItem.VersionDataStructure[item.Versions.Count];
            for (int i = 0; i < item.Versions.Count; i++)
            {
                versions[i] = new VersionItem.VersionDataStructure()
                {
                    versionCode = item.Versions[i].VersionCode,
                    versionName = item.Versions[i].VersionName,
                    compatibility = item.Versions[i].Compatibility,
                    apkSize = item.Versions[i].ApkSize,
                    apkUri = item.Versions[i].ApkUri,
                    isActive = item.Versions[i].IsActive
                };
                versions[i].expansions = new ExpansionItem.ExpansionDataStructure[item.Versions[i].Expansions.Count];
                for (int j = 0; j < item.Versions[i].Expansions.Count; j++)
                {
                    versions[i].expansions[j] = new ExpansionItem.ExpansionDataStructure()
                    {
                        name = item.Versions[i].Expansions[j].Name,
                        size = item.Versions[i].Expansions[j].Size,
                        uri = item.Versions[i].Expansions[j].Uri
                    };
                }
            }
            
            string requestBody =
                "packageId=" + Uri.EscapeDataString(item.PackageId) +
                "&name=" + Uri.EscapeDataString(item.Name) +
                "&chineseName=" + Uri.EscapeDataString(item.ChineseName) +
                "&type=" + Uri.EscapeDataString(item.AppType) +
                "&source=" + Uri.EscapeDataString(item.Source) +
                "&logoUri=" + Uri.EscapeDataString(item.LogoUri) +
                "&iconUri=" + Uri.EscapeDataString(item.IconUri) +
                "&downloads=" + item.Downloads.ToString() +
                "&status=" + Uri.EscapeDataString(item.Status) +
                "&uploader=" + Uri.EscapeDataString(item.Uploader) +
                "&versions=" + Uri.EscapeDataString(JsonConvert.SerializeObject(versions));
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        public bool UpdateVersion(VersionItem item, string id, string versionCode)
        {
            string requestUri = UPDATE_APP_VERSION_URI_ABSOLUTE_PATH + id + "/" + versionCode;
            string requestMethod = WEB_REQUEST_METHOD_PUT;
            string requestEncodingType = WEB_FORM_ENCODING_TYPE_URLENCODED;

            // Only compatibility, APK size, APK URI and the active flag are sent; versionCode
            // appears only in the path. A null Compatibility is sent as an empty value instead of
            // throwing.
            string requestBody =
                "compatibility=" + Uri.EscapeDataString(item.Compatibility?.ToString() ?? string.Empty) +
                "&apkSize=" + Uri.EscapeDataString(item.ApkSize) +
                "&apkUri=" + Uri.EscapeDataString(item.ApkUri) +
                "&isActive=" + item.IsActive.ToString();
            string response = Utility.WebHelper.SendRequest(requestUri, requestMethod, requestEncodingType, requestBody, null);
            if (response != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(response);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }

        public bool DeleteExpansion(string id, string versionCode, string name)
        {
            // Joins id, versionCode and name as path segments in that order, and checks the reply
            // the same way as the PUT methods.
            string result = Utility.WebHelper.DeleteResource(DELETE_APP_EXPANSION_URI_ABSOLUTE_PATH + id + "/" + versionCode + "/" + name, null);
            if (result != null)
            {
                UploadDataStructure responseResult = JsonConvert.DeserializeObject<UploadDataStructure>(result);
                if (responseResult.Result.Ok.Equals(1)) return true;
            }
            return false;
        }
    }
}

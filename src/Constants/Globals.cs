/*
 * Holds the program's shared settings as public static fields: local folders and tool paths,
 * server endpoints, file extensions, size units, timer intervals, state strings, registry value
 * names and download limits. Most absolute values are built from a base field. Local paths use
 * Path.Combine, server endpoints use Flurl.Url.Combine and device paths use plain concatenation.
 * Some bases come from Properties.Settings.Default. The static initializers run once, top to
 * bottom, when the class is first touched. So each derived field is a snapshot: assigning a base
 * field later leaves every value built from it as it was.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace zenlavio.Constants
{
    /// <summary>
    /// Each field a derived value reads must be declared above it. A field read before its own
    /// initializer has run is still null. If APP_EXECUTABLE_DIRECTORY moved below its quoted
    /// variant, that variant would become just two quote characters. A null handed to Path.Combine
    /// would throw, and the throw would surface as a TypeInitializationException on the first use
    /// of Globals.
    /// </summary>
    public class Globals
    {

        // The application's directory.
        public static string APP_EXECUTABLE_DIRECTORY = AppDomain.CurrentDomain.BaseDirectory;

        // The application's directory. Since it may contain spaces, we need to use quotes to make sure it can be used as paths.
        public static string APP_EXECUTABLE_ABSOLUTE_DIRECTORY = "\"" + Globals.APP_EXECUTABLE_DIRECTORY + "\"";

        // The tools folder path of the application.
        public static string TOOLS_RELATIVE_DIRECTORY = "tools";

        // The aapt.exe file's path related to the app's directory.
        public static string AAPT_EXECUTABLE_RELATIVE_PATH = Path.Combine(Globals.TOOLS_RELATIVE_DIRECTORY, "aapt.exe");

        // The aapt.exe file's absolute path.
        // 尽管是绝对路径,但是路中可能含有空格,需要加双引号.
        public static string AAPT_EXECUTABLE_ABSOLUTE_PATH = "\"" + Path.Combine(Globals.APP_EXECUTABLE_DIRECTORY, Globals.AAPT_EXECUTABLE_RELATIVE_PATH) + "\"";

        public static string ADB_EXECUTABLE_RELATIVE_PATH = Path.Combine(Globals.TOOLS_RELATIVE_DIRECTORY, "adb.exe");

        /// <summary>
        /// Traced with a base directory of C:\Tools Home\: this gives "C:\Tools Home\tools\adb.exe"
        /// with both quote marks included, so the space stays inside one command-line argument.
        /// </summary>
        public static string ADB_EXECUTABLE_ABSOLUTE_PATH = "\"" + Path.Combine(Globals.APP_EXECUTABLE_DIRECTORY, Globals.ADB_EXECUTABLE_RELATIVE_PATH) + "\"";

        // 系统环境变量指定目录,即操作系统下的Roaming目录.
        public static string ROAMING_FOLDER_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        // 数据存放的绝对主目录.
        public static string DATA_FOLDER_PATH = Path.Combine(Globals.ROAMING_FOLDER_PATH, Properties.Settings.Default.SOFTWARENAME);

        public static string APP_DATA_SAVE_FOLDER_RELATIVE_PATH = "Apps";

        /// <summary>
        /// Resolves under the per-user roaming data folder as
        /// &lt;roaming&gt;\&lt;SOFTWARENAME&gt;\Apps. Unlike the tool paths it has no quotes, so it
        /// can go straight to file-system calls.
        /// </summary>
        public static string APP_DATA_SAVE_FOLDER_ABSOLUTE_PATH = Path.Combine(Globals.DATA_FOLDER_PATH, Globals.APP_DATA_SAVE_FOLDER_RELATIVE_PATH);


        public static string VIDEO_DATA_SAVE_FOLDER_RELATIVE_PATH = "Videos";

        public static string VIDEO_DATA_SAVE_FOLDER_ABSOLUTE_PATH = Path.Combine(Globals.DATA_FOLDER_PATH, Globals.VIDEO_DATA_SAVE_FOLDER_RELATIVE_PATH);



        public static string ENCRYPTED_TRAFFIC_FILE_RELATIVE_PATH = "important-data";

        /// <summary>
        /// A single file path, not a folder, placed directly in the data folder beside the Apps,
        /// Videos and Publish folders.
        /// </summary>
        public static string ENCRYPTED_TRAFFIC_FILE_ABSOLUTE_PATH = Path.Combine(Globals.DATA_FOLDER_PATH, Globals.ENCRYPTED_TRAFFIC_FILE_RELATIVE_PATH);

        public static string PUBLISH_ITEMS_FOLDER_RELATIVE_PATH = "Publish";

        public static string PUBLISH_ITEMS_FOLDER_ABSOLUTE_PATH = Path.Combine(Globals.DATA_FOLDER_PATH, Globals.PUBLISH_ITEMS_FOLDER_RELATIVE_PATH);

        public static string COMMAND_EXECUTABLE = "cmd.exe";

        // API SERVER URI.
        public static string API_SERVER_URI = Properties.Settings.Default.API_SERVER_URI;

        // APPS RELATED URI.
        public static string APPS_URI_RELATIVE_PATH = "apps"; 

        /// <summary>
        /// Flurl.Url.Combine trims the slashes where parts meet and joins them with exactly one. So
        /// the bare "apps" here and leading-slash paths further down, such as "/apps/download",
        /// take the same form: base URI, one slash, then the relative path.
        /// </summary>
        public static string APPS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.APPS_URI_RELATIVE_PATH);

        public static string GET_APPROVED_APPS_URI_RELATIVE_PATH = "apps/status/approved"; 

        public static string GET_APPROVED_APPS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_APPROVED_APPS_URI_RELATIVE_PATH);

        public static string GET_APPS_BY_UPLOADER_URI_RELATIVE_PATH = "apps/uploader/"; 

        /// <summary>
        /// A trailing slash on the last part survives the join, so this resolves to
        /// &lt;API_SERVER_URI&gt;/apps/uploader/ with the slash still at the end.
        /// </summary>
        public static string GET_APPS_BY_UPLOADER_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_APPS_BY_UPLOADER_URI_RELATIVE_PATH);


        // VIDEOS RELATED URI.
        public static string GET_APPROVED_VIDEOS_URI_RELATIVE_PATH = "videos/status/approved"; 

        public static string GET_APPROVED_VIDEOS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_APPROVED_VIDEOS_URI_RELATIVE_PATH);


        public static string GET_VIDEOS_BY_UPLOADER_URI_RELATIVE_PATH = "videos/uploader/"; 

        public static string GET_VIDEOS_BY_UPLOADER_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_VIDEOS_BY_UPLOADER_URI_RELATIVE_PATH);


        public static string APP_ICON_URI_PREFIX_RELATIVE_PATH = "appiconuri"; 

        public static string APP_ICON_URI_PREFIX = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.APP_ICON_URI_PREFIX_RELATIVE_PATH);


        // TOOLS RELATED URI.        
        public static string GET_LATEST_UPDATE_RELATIVE_PATH = "getlatestupdate"; 

        public static string GET_LATEST_UPDATE_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_LATEST_UPDATE_RELATIVE_PATH);


        public static string INCREMENT_APP_DOWNLOAD_RELATIVE_PATH = "/apps/download";

        public static string INCREMENT_APP_DOWNLOAD_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.INCREMENT_APP_DOWNLOAD_RELATIVE_PATH);


        public static string INCREMENT_VIDEO_DOWNLOAD_RELATIVE_PATH = "/videos/download";

        public static string INCREMENT_VIDEO_DOWNLOAD_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.INCREMENT_VIDEO_DOWNLOAD_RELATIVE_PATH);
        
        
        public static string GET_KEY_URI_RELATIVE_PATH = "/keys/"; 

        public static string GET_KEY_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_KEY_URI_RELATIVE_PATH);        


        /// <summary>
        /// Same relative path as GET_KEY_URI_RELATIVE_PATH, but the two are separate fields, so
        /// editing one endpoint leaves the other unchanged.
        /// </summary>
        public static string UPDATE_KEY_URI_RELATIVE_PATH = "/keys/"; 

        public static string UPDATE_KEY_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.UPDATE_KEY_URI_RELATIVE_PATH);


        /// <summary>
        /// Differs from the get and update key paths only by the missing trailing slash.
        /// Flurl.Url.Combine keeps that difference, so this gives &lt;base&gt;/keys while those
        /// give &lt;base&gt;/keys/.
        /// </summary>
        public static string ADD_KEY_URI_RELATIVE_PATH = "/keys"; 

        public static string ADD_KEY_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_KEY_URI_RELATIVE_PATH);


        public static string GET_STS_SECRET_URI_RELATIVE_PATH = "/sts"; 

        public static string GET_STS_SECRET_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_STS_SECRET_URI_RELATIVE_PATH);


        public static string GET_APP_BY_ID_URI_RELATIVE_PATH = "/apps/id/"; 

        public static string GET_APP_BY_ID_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_APP_BY_ID_URI_RELATIVE_PATH);


        public static string GET_LATEST_APP_BY_ID_URI_RELATIVE_PATH = "/apps/latest/"; 

        public static string GET_LATEST_APP_BY_ID_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_LATEST_APP_BY_ID_URI_RELATIVE_PATH);


        /// <summary>
        /// After Flurl.Url.Combine this resolves to the same URI as APPS_URI_ABSOLUTE_PATH, since
        /// the leading slash here is trimmed at the join.
        /// </summary>
        public static string ADD_APP_URI_RELATIVE_PATH = "/apps"; 

        public static string ADD_APP_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_APP_URI_RELATIVE_PATH);


        public static string ADD_APP_VERSION_URI_RELATIVE_PATH = "/apps/version/"; 

        public static string ADD_APP_VERSION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_APP_VERSION_URI_RELATIVE_PATH);


        public static string ADD_EXPANSION_URI_RELATIVE_PATH = "/apps/expansion/"; 

        public static string ADD_EXPANSION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_EXPANSION_URI_RELATIVE_PATH);
        
        
        public static string BATCH_ADD_EXPANSIONS_URI_RELATIVE_PATH = "/apps/batchexpansions/"; 

        public static string BATCH_ADD_EXPANSIONS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.BATCH_ADD_EXPANSIONS_URI_RELATIVE_PATH);


        public static string UPDATE_FULL_APP_BY_ID_URI_RELATIVE_PATH = "/apps/full/"; 

        public static string UPDATE_FULL_APP_BY_ID_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.UPDATE_FULL_APP_BY_ID_URI_RELATIVE_PATH);


        /// <summary>
        /// Shares "/apps/id/" with GET_APP_BY_ID_URI_RELATIVE_PATH. The two URIs are equal, but the
        /// fields are independent.
        /// </summary>
        public static string UPDATE_APP_META_DATA_BY_ID_URI_RELATIVE_PATH = "/apps/id/"; 

        public static string UPDATE_APP_META_DATA_BY_ID_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.UPDATE_APP_META_DATA_BY_ID_URI_RELATIVE_PATH);


        /// <summary>
        /// Shares "/apps/version/" with ADD_APP_VERSION_URI_RELATIVE_PATH. Changing one does not
        /// move the other.
        /// </summary>
        public static string UPDATE_APP_VERSION_URI_RELATIVE_PATH = "/apps/version/"; 

        public static string UPDATE_APP_VERSION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.UPDATE_APP_VERSION_URI_RELATIVE_PATH);        


        /// <summary>
        /// Shares "/apps/expansion/" with ADD_EXPANSION_URI_RELATIVE_PATH, so both absolute fields
        /// hold the same URI.
        /// </summary>
        public static string DELETE_APP_EXPANSION_URI_RELATIVE_PATH = "/apps/expansion/"; 

        public static string DELETE_APP_EXPANSION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.DELETE_APP_EXPANSION_URI_RELATIVE_PATH);        


        public static string GET_VIDEO_BY_ID_URI_RELATIVE_PATH = "/videos/id/"; 

        public static string GET_VIDEO_BY_ID_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_VIDEO_BY_ID_URI_RELATIVE_PATH);


        public static string ADD_VIDEO_URI_RELATIVE_PATH = "/videos"; 

        public static string ADD_VIDEO_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_VIDEO_URI_RELATIVE_PATH);


        /// <summary>
        /// Shares "/videos/id/" with GET_VIDEO_BY_ID_URI_RELATIVE_PATH, so the two absolute URIs
        /// are identical.
        /// </summary>
        public static string UPDATE_VIDEO_URI_RELATIVE_PATH = "/videos/id/"; 

        public static string UPDATE_VIDEO_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.UPDATE_VIDEO_URI_RELATIVE_PATH);


        public static string GET_SIGN_URI_RELATIVE_PATH = "/getsign";

        public static string GET_SIGN_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_SIGN_URI_RELATIVE_PATH);

        
        public static string GET_URL_AUTH_KEY_URI_RELATIVE_PATH = "/getauthkey";

        public static string GET_URL_AUTH_KEY_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.GET_URL_AUTH_KEY_URI_RELATIVE_PATH);


        public static string ADD_REMOVED_OBJECT_URI_RELATIVE_PATH = "/removedobjects"; 

        public static string ADD_REMOVED_OBJECT_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.ADD_REMOVED_OBJECT_URI_RELATIVE_PATH);


        public static string BATCH_ADD_REMOVED_OBJECTS_URI_RELATIVE_PATH = "/batchremovedobjects"; 

        public static string BATCH_ADD_REMOVED_OBJECTS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.API_SERVER_URI, Globals.BATCH_ADD_REMOVED_OBJECTS_URI_RELATIVE_PATH);

        public static string APPLICATION_JSON_HEADER_VALUE = "application/json; charset=utf-8";

        // Default cover and icon file names.
        public static string DEFAULT_LOGO_WITH_JPG_EXTENTION_NAME = "logo.jpg"; 

        public static string DEFAULT_LOGO_WITH_PNG_EXTENTION_NAME = "logo.png"; 

        public static string DEFAULT_ICON_WITH_JPG_EXTENTION_NAME = "icon.jpg"; 

        public static string DEFAULT_ICON_WITH_PNG_EXTENTION_NAME = "icon.png"; 

        // The units of size in download.   
        public static string BYTES_UNIT = "B"; 
        
        public static string KILO_BYTES_UNIT = "KB";

        public static string MEGA_BYTES_UNIT = "MB";

        public static string GIGA_BYTES_UNIT = "GB";

        public static string TERA_BYTES_UNIT = "TB";

        public static double BYTES_IN_KB = 1 * 1024;

        public static double BYTES_IN_MB = 1 * 1024 * 1024;

        /// <summary>
        /// Evaluated in int arithmetic and widened to double only at the end. 1024 * 1024 * 1024 =
        /// 1073741824 still fits in an int.
        /// </summary>
        public static double BYTES_IN_GB = 1 * 1024 * 1024 * 1024;

        /// <summary>
        /// The leading 1.0 makes the product a double from the first step. In int arithmetic, 1024
        /// to the fourth power (1099511627776) would overflow, and as a constant expression it
        /// would not compile.
        /// </summary>
        public static double BYTES_IN_TB = 1.0 * 1024 * 1024 * 1024 * 1024;

        /// <summary>
        /// An int holding 1024, the same number as BYTES_IN_KB, which is a double.
        /// </summary>
        public static int BYTES_UNIT_MAX = 1024;

        /// <summary>
        /// The double 1024 * 8 = 8192.0 is cast to the int 8192.
        /// </summary>
        public static int BYTES_IN_DOWNLOAD_CACHE = (int)(Globals.BYTES_IN_KB * 8);

        /// <summary>
        /// Device-side folder fragments with slashes at both ends. Further down they are appended
        /// to EXTERNAL_STORAGE_PATH by concatenation.
        /// </summary>
        public static string QUEST_OBB_FOLDER_RELATIVE_PATH = "/Android/obb/";

        public static string QUEST_EXCLUSIVE_FOLDER_RELATIVE_PATH = "/solsanix/";

        public static string QUEST_DATA_FOLDER_RELATIVE_PATH = "/Android/data/";

        public static string QUEST_UE4GAME_FOLDER_RELATIVE_PATH = "/UE4Game/";

        // APK FILE EXTENSIONS.
        public static string ZIP_FILE_EXTENSION = ".zip";

        public static string APK_FILE_EXTENSION = ".apk";

        public static string OBB_FILE_EXTENSION = ".obb";

        public static string TEXT_FILE_EXTENSION = ".txt";

        public static string BATCH_FILE_EXTENSION = ".bat";

        public static string SAVE_FILE_EXTENSION = ".sav";

        public static string PXP_FILE_EXTENSION = ".pxp";

        public static string PK3_FILE_EXTENSION = ".pk3";

        public static string PK4_FILE_EXTENSION = ".pk4";

        /// <summary>
        /// The only uppercase extension in this group. A case-sensitive comparison against a
        /// lowercase ".wad" file name would not match it.
        /// </summary>
        public static string WAD_FILE_EXTENSION = ".WAD";

        public static string PAK_FILE_EXTENSION = ".pak";

        // VIDEO FILE EXTENSIONS.
        public static string JPG_FILE_EXTENSION = ".jpg";

        public static string JPEG_FILE_EXTENSION = ".jpeg";

        public static string MP4_FILE_EXTENSION = ".mp4";

        public static string MKV_FILE_EXTENSION = ".mkv";

        public static string MOV_FILE_EXTENSION = ".mov";

        public static string WEBM_FILE_EXTENSION = ".webm";

        public static string WMV_FILE_EXTENSION = ".wmv";

        public static string FLV_FILE_EXTENSION = ".flv";

        public static string AVI_FILE_EXTENSION = ".avi";

        public static string AVCHD_FILE_EXTENSION = ".avchd";

        /// <summary>
        /// Holds eight entries, MP4 through AVCHD. JPG and JPEG, though listed under the same
        /// heading, are left out. The array copies the field values at initialization, so
        /// reassigning MP4_FILE_EXTENSION later does not change it. Writing into an element, by
        /// contrast, changes it for every reader of this shared array.
        /// </summary>
        public static string[] VIDEO_FILE_EXTENSIONS = new string[] { Globals.MP4_FILE_EXTENSION, Globals.MKV_FILE_EXTENSION, Globals.MOV_FILE_EXTENSION, Globals.WEBM_FILE_EXTENSION, Globals.WMV_FILE_EXTENSION, Globals.FLV_FILE_EXTENSION, Globals.AVI_FILE_EXTENSION, Globals.AVCHD_FILE_EXTENSION };

        // Timer intervals.
        public static double CHECK_SYSTEM_INTERVAL = 500; 
        
        public static double CHECK_DOWNLOAD_PROGRESS_INTERVAL = 1500;

        public static double KEEP_RUNNING_INTERVAL = 1500;

        public static double CHECK_AVERAGE_RATE_INTERVAL = 10000;


        // The install state of an item.
        public static string ITEM_INSTALL_STATE_UNINSTALLED = "uninstalled";

        public static string ITEM_INSTALL_STATE_PREPARING = "preparing";

        public static string ITEM_INSTALL_STATE_DOWNLOADING = "downloading";

        public static string ITEM_INSTALL_STATE_INSTALLING = "installing";

        public static string ITEM_INSTALL_STATE_INSTALLED = "installed";

        public static string ITEM_INSTALL_STATE_HASUPDATE = "hasupdate";

        public static string QUEST_MODEL_NAME = "Quest";

        public static string QUEST_2_MODEL_NAME = "Quest 2";

        // The source of an item.
        public static string SOURCE_ALL = "all";


        // The type of an item.
        public static string TYPE_ALL = "all";

        public static string UPDATE_FILE_NAME = "快斯特宝箱更新.zip";

        /// <summary>
        /// The file name contains non-ASCII characters. Path.Combine places it directly in the
        /// executable folder, not in the roaming data folder.
        /// </summary>
        public static string UPDATE_FILE_ABSOLUTE_PATH = Path.Combine(APP_EXECUTABLE_DIRECTORY, UPDATE_FILE_NAME);

        public static string BAOXIANG_FILE_NAME = "solsanix.exe";

        public static string BAOXIANG_FILE_ABSOLUTE_PATH = Path.Combine(APP_EXECUTABLE_DIRECTORY, BAOXIANG_FILE_NAME);

        public static string DRIVER_ZIP_FILE_NAME = "oculus-adb-driver-2.0.zip";

        /// <summary>
        /// Unlike the update file, this lives under DATA_FOLDER_PATH.
        /// </summary>
        public static string DRIVER_ZIP_FILE_ABSOLUTE_PATH = Path.Combine(DATA_FOLDER_PATH, DRIVER_ZIP_FILE_NAME);

        public static string DRIVER_INSTALL_FILE_NAME = "oculus-go-adb-driver-2.0\\usb_driver\\android_winusb.inf";

        /// <summary>
        /// The name already holds two folder levels joined by backslashes, and Path.Combine appends
        /// them as written. The result therefore points two folders below DATA_FOLDER_PATH, and its
        /// top folder name differs from the zip's file name.
        /// </summary>
        public static string DRIVER_INSTALL_FILE_ABSOLUTE_PATH = Path.Combine(DATA_FOLDER_PATH, DRIVER_INSTALL_FILE_NAME);

        public static string DRIVER_ZIP_FILE_URL = "https://downloads.filebucket.example/install/oculus-adb-driver-2.0.zip";



        public static string REGISTRY_KEY_SOFTWARE_PATH = "Software";

        /// <summary>
        /// On Windows, Path.Combine gives Software\&lt;SOFTWARENAME&gt; with a backslash. That is
        /// also the separator registry key paths use.
        /// </summary>
        public static string REGISTRY_KEY_MY_APPLICATION_PATH = Path.Combine(REGISTRY_KEY_SOFTWARE_PATH, global::zenlavio.Properties.Settings.Default.SOFTWARENAME);

        public static string REGISTRY_VALUE_NAME_REMEMBERME = "rememberme";

        public static string REGISTRY_VALUE_NAME_EMAIL = "email";

        public static string REGISTRY_VALUE_NAME_PASSWORD = "password";

        public static string REGISTRY_VALUE_NAME_APP_CACHE_PATH = "appcachepath";

        public static string REGISTRY_VALUE_NAME_VIDEO_CACHE_PATH = "videocachepath";

        public static string REGISTRY_VALUE_NAME_AUTO_REMOVE_APP = "autoremoveapp";

        public static string REGISTRY_VALUE_NAME_COPY_VIDEO_TO_HMD = "copyvideotohmd";

        public static string REGISTRY_VALUE_NAME_USE_MULTIPART_DOWNLOAD = "usemultipartdownload";




        // USER SERVER URI.
        public static string USER_SERVER_URI = Properties.Settings.Default.USER_SERVER_URI;

        // AUTHENTICATION RELATED URI.
        public static string AUTHENTICATION_URI_RELATIVE_PATH = "/api/auth/email"; 

        /// <summary>
        /// Built on USER_SERVER_URI, a different base from the API_SERVER_URI endpoints above, so
        /// the two servers can point to different hosts.
        /// </summary>
        public static string AUTHENTICATION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.AUTHENTICATION_URI_RELATIVE_PATH);

        public static string GET_USERS_URI_RELATIVE_PATH = "/api/users";

        public static string GET_USERS_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.GET_USERS_URI_RELATIVE_PATH);

        public static string LOGIN_URI_RELATIVE_PATH = "/api/users/email/login"; 

        public static string LOGIN_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.LOGIN_URI_RELATIVE_PATH);

        public static string LOGOUT_URI_RELATIVE_PATH = "/api/users/email/logout"; 

        public static string LOGOUT_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.LOGOUT_URI_RELATIVE_PATH);

        public static string GET_TRAFFIC_URI_RELATIVE_PATH = "/api/users/traffic/"; 

        public static string GET_TRAFFIC_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.GET_TRAFFIC_URI_RELATIVE_PATH);

        public static string UPDATE_URI_RELATIVE_PATH = "/api/users/email/update"; 

        public static string UPDATE_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.UPDATE_URI_RELATIVE_PATH);

        /// <summary>
        /// Same relative path as GET_TRAFFIC_URI_RELATIVE_PATH, so both absolute fields hold the
        /// same URI.
        /// </summary>
        public static string UPDATE_TRAFFIC_URI_RELATIVE_PATH = "/api/users/traffic/"; 

        public static string UPDATE_TRAFFIC_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.USER_SERVER_URI, Globals.UPDATE_TRAFFIC_URI_RELATIVE_PATH);


        // WEB SERVER URI.
        public static string WEB_SERVER_URI = "https://www.appvault.example";

        public static string REGISTRATION_URI_RELATIVE_PATH = "/register"; 

        public static string REGISTRATION_URI_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.WEB_SERVER_URI, Globals.REGISTRATION_URI_RELATIVE_PATH);

        public static string WEB_REQUEST_TOKEN_HEADER = "x-auth-token"; 

        public static string WEB_FORM_ENCODING_TYPE_URLENCODED = "application/x-www-form-urlencoded"; 

        public static string WEB_REQUEST_METHOD_GET = "GET"; 

        public static string WEB_REQUEST_METHOD_POST = "POST"; 

        public static string WEB_REQUEST_METHOD_PUT = "PUT"; 

        public static string WEB_REQUEST_METHOD_DELETE = "DELETE"; 


        // Configurations related to download.
        public static long MIN_SEGMENT_SIZE = (long)(Globals.BYTES_IN_KB * 8);  // Minimal segment is 8KB.

        public static int MIN_SEGMENT_LEFT_TO_START_NEW_SEGMENT = 30;

        public static int RETRY_DELAY = 0;  // milliseconds.

        public static int MAX_RETRIES = 10;

        public static int MAX_SEGMENTS = 100;

        /// <summary>
        /// Computed once at type initialization. A machine reporting 8 logical processors gets 16.
        /// </summary>
        public static int DOWNLOAD_THREAD_NUMS = 2 * Environment.ProcessorCount;

        /// <summary>
        /// 640 * 1024 = 655360, stored as a double.
        /// </summary>
        public static double MAX_DOWNLOAD_RATE = 640 * Globals.BYTES_IN_KB; // 640KB/s.

        public static string PROXY_IP_ADDRESS = "203.0.113.10";

        public static int PROXY_PORT = 1080;

        public static string PROXY_USERNAME = "<PROXY_USERNAME>";

        public static string PROXY_PASSWORD = "<PROXY_PASSWORD>";


        // Configurations related to the android device.
        public static string EXTERNAL_STORAGE_PATH = "/sdcard";

        /// <summary>
        /// Plain concatenation keeps the forward slashes used on the device: "/sdcard" +
        /// "/Android/obb/" gives "/sdcard/Android/obb/". Path.Combine would instead return the
        /// second part alone, because it starts with a slash and counts as rooted.
        /// </summary>
        public static string QUEST_OBB_FOLDER_ABSOLUTE_PATH = Globals.EXTERNAL_STORAGE_PATH + Globals.QUEST_OBB_FOLDER_RELATIVE_PATH;

        public static string QUEST_EXCLUSIVE_FOLDER_ABSOLUTE_PATH = Globals.EXTERNAL_STORAGE_PATH + Globals.QUEST_EXCLUSIVE_FOLDER_RELATIVE_PATH;

        public static string QUEST_DATA_FOLDER_ABSOLUTE_PATH = Globals.EXTERNAL_STORAGE_PATH + Globals.QUEST_DATA_FOLDER_RELATIVE_PATH;

        public static string QUEST_UE4GAME_FOLDER_ABSOLUTE_PATH = Globals.EXTERNAL_STORAGE_PATH + Globals.QUEST_UE4GAME_FOLDER_RELATIVE_PATH;

        public static string NO_FILE_OR_DIRECTORY = "No such file or directory";

        public static string ONWARD_PACKAGE_ID = "com.downpourinteractive.onward";

        /// <summary>
        /// Keys are names and values are reverse-domain package identifiers. The collection
        /// initializer calls Add, so a repeated key throws during type initialization, and every
        /// later use of Globals then fails with TypeInitializationException. Keys use the default,
        /// case-sensitive string comparer.
        /// </summary>
        public static Dictionary<string, string> SPECIAL_QUEST_GAMES = new Dictionary<string, string>(){
            { "Gladius", "com.VirtualAge.GladiusQuest"},
            { "Lambda1VR", "com.drbeef.lambda1vr"},
            { "lambda1vr.3in1", "com.lambda1vr.3in1"},
            { "Pinball FX2 VR", "com.zenstudios.PinballFX2VRQuest"},
            { "Return to Castle Wolfenstein VR", "com.drbeef.rtcwquest"},
            { "Together VR", "com.AuroraGames.TogetherVRM"},
            { "Doom3Quest", "com.drbeef.doom3quest" },
            { "QuestZDoom", "com.drbeef.questzdoom" },
            { "BeatSaberOnline", "com.beatgames.beatsaber" }
        };

        // Response to events.
        public static string RESPONSE_STATUS_SUCCESS = "success";

        public static string RESPONSE_STATUS_ERROR = "error";

        // Storyboard names in XAML File.
        public static string DISPLAY_SETTINGS_STORYBOARD = "DisplaySettingsStoryboard";

        public static string HIDE_SETTINGS_STORYBOARD = "HideSettingsStoryboard";


        // CDN and referer.
        public static string CDN_DOMAIN_URI = Properties.Settings.Default.CDN_DOMAIN_URI;

        public static string WEB_REQUEST_REFERER_HEADER = "referer";

        public static string REFERER_URI = "https://www.mirrorhost.example";

        public static string QUEST_ICON_RELATIVE_PATH = "Resources/icon.jpeg";

        public static string GET_CITY_SN_URI_ABSOLUTE_PATH = "https://pv.sohu.com/cityjson?ie=utf-8";
        

        // PAY SERVER URI.
        public static string PAY_SERVER_URI = "https://www.payportal.example";

        // PAY RELATED URI.
        public static string CREATE_ORDER_RELATIVE_PATH = "createorder";

        public static string CREATE_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.CREATE_ORDER_RELATIVE_PATH);


        public static string PRECREATE_ORDER_RELATIVE_PATH = "precreateorder";

        public static string PRECREATE_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.PRECREATE_ORDER_RELATIVE_PATH);


        public static string WECHAT_PAY_QUERY_ORDER_RELATIVE_PATH = "wechatpayqueryorder";

        public static string WECHAT_PAY_QUERY_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.WECHAT_PAY_QUERY_ORDER_RELATIVE_PATH);


        public static string ALI_PAY_QUERY_ORDER_RELATIVE_PATH = "alipayqueryorder";

        public static string ALI_PAY_QUERY_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.ALI_PAY_QUERY_ORDER_RELATIVE_PATH);


        public static string WECHAT_PAY_CLOSE_ORDER_RELATIVE_PATH = "wechatpaycloseorder";

        public static string WECHAT_PAY_CLOSE_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.WECHAT_PAY_CLOSE_ORDER_RELATIVE_PATH);


        public static string ALI_PAY_CANCEL_ORDER_RELATIVE_PATH = "alipaycancelorder";

        public static string ALI_PAY_CANCEL_ORDER_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.PAY_SERVER_URI, Globals.ALI_PAY_CANCEL_ORDER_RELATIVE_PATH);


        // The real-time server.
        public static string REAL_TIME_SERVER_URI = Properties.Settings.Default.REAL_TIME_SERVER_URI;

        public static string PAY_NAMESPACE_RELATIVE_PATH = "/pay";

        /// <summary>
        /// Resolves to &lt;REAL_TIME_SERVER_URI&gt;/pay. The traffic and running namespaces below
        /// share that same base.
        /// </summary>
        public static string PAY_NAMESPACE_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.REAL_TIME_SERVER_URI, Globals.PAY_NAMESPACE_RELATIVE_PATH);

        public static string TRAFFIC_NAMESPACE_RELATIVE_PATH = "/traffic";

        public static string TRAFFIC_NAMESPACE_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.REAL_TIME_SERVER_URI, Globals.TRAFFIC_NAMESPACE_RELATIVE_PATH);

        public static string RUNNING_NAMESPACE_RELATIVE_PATH = "/running";

        public static string RUNNING_NAMESPACE_ABSOLUTE_PATH = Flurl.Url.Combine(Globals.REAL_TIME_SERVER_URI, Globals.RUNNING_NAMESPACE_RELATIVE_PATH);


        // 用户发布相关变量.

        // The publish type of an item.
        public static string PUBLISH_TYPE_APP = "app";

        public static string PUBLISH_TYPE_VIDEO = "video";

        // The upload state of an item.
        public static string ITEM_UPLOAD_STATE_UPLOADING = "uploading";

        public static string ITEM_UPLOAD_STATE_UPLOADED = "uploaded";

        public static string ITEM_UPLOAD_STATE_FAILED = "failed";

        // The review state of an item.
        public static string ITEM_REVIEW_STATE_PENDING = "pending";

        public static string ITEM_REVIEW_STATE_REVIEWING = "reviewing";

        public static string ITEM_REVIEW_STATE_REFUSED = "refused";

        public static string ITEM_REVIEW_STATE_APPROVED = "approved";

        public static string ITEM_REVIEW_STATE_BANNED = "banned";

        // The text of the review state of an item.
        public static string ITEM_REVIEW_TEXT_UNKNOWN = "查询中...";

        public static string ITEM_REVIEW_TEXT_PENDING = "未发布";

        public static string ITEM_REVIEW_TEXT_REVIEWING = "审核中";

        public static string ITEM_REVIEW_TEXT_REFUSED = "未通过";

        public static string ITEM_REVIEW_TEXT_APPROVED = "已发布";

        public static string ITEM_REVIEW_TEXT_BANNED = "已封禁";

        public static string LOCAL_APP_PUBLISH_ITEM_EXTENSION = ".a";

        public static string LOCAL_VIDEO_PUBLISH_ITEM_EXTENSION = ".v";

        // Special configurations for Beat Saber Game.
        public static string BEAT_SABER_PACKAGE_ID = "com.beatgames.beatsaber";
    }
}

namespace zenlavio.Controller
{
    /// <summary>
    /// The API server's answer to an update, {"result":{"ok":1}} when it succeeded. It lives in
    /// the controllers' namespace: UploadItem.UploadDataStructure has the same simple name.
    /// </summary>
    public class UploadDataStructure
    {
        public ResultDataStructure Result { get; set; }

        public class ResultDataStructure
        {
            public int Ok { get; set; }
        }
    }
}

namespace zenlavio
{
    /// <summary>
    /// The locks around the headset and the lists. Take them in this order: connection, installed
    /// apps, apps.
    /// </summary>
    public static class LockHolder
    {
        public static readonly object CheckQuestConnectionLock = new object();

        public static readonly object LoadInstalledAppsLock = new object();

        public static readonly object LoadAppsLock = new object();
    }
}

/*
 * Exception with a fixed message saying a download thread is too slow.
 */
using System;

namespace zenlavio.Exceptions
{
    public class SlowDownloadException : Exception
    {
        public SlowDownloadException() : base("The download thread is too slow.") { }
    }
}

/*
 * Plain holder for a proxy host, port and optional credentials.
 */
using System.Windows;

namespace zenlavio.Network.Model
{
    public class Proxy
    {
        public string Hostname { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}

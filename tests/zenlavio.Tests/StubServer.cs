/*
 * Launches the node server on a free local port and rewrites each public static string in Globals
 * that begins with a server URI so that it points there. xUnit builds it once for the stub server
 * collection, and Dispose kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;
using zenlavio.Constants;

namespace zenlavio.Tests
{
    /// <summary>
    /// Starts stubs/server on a free port and points Globals' server URIs, and every URI built
    /// from them, at it.
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        private readonly Process process;

        public StubServer()
        {
            // Binding port 0 gets a free port from the OS; the listener is stopped so node can
            // bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string directory = AppContext.BaseDirectory;
            // Walks up from the test output folder until it finds stubs/server/server.js.
            while (!File.Exists(Path.Combine(directory, "stubs", "server", "server.js")))
                directory = Path.GetDirectoryName(directory);
            process = Process.Start(new ProcessStartInfo("node", $"\"{Path.Combine(directory, "stubs", "server", "server.js")}\" {port}") { RedirectStandardOutput = true });
            // Blocks until node writes its first line of output.
            process.StandardOutput.ReadLine();

            string baseUri = "http://127.0.0.1:" + port;
            var targets = new Dictionary<string, string>()
            {
                { Globals.API_SERVER_URI, baseUri },
                { Globals.USER_SERVER_URI, baseUri },
                { Globals.CDN_DOMAIN_URI, baseUri + "/cdn" },
                { Globals.REAL_TIME_SERVER_URI, "ws://127.0.0.1:" + port }
            };
            foreach (FieldInfo field in typeof(Globals).GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.FieldType == typeof(string)))
            {
                string value = (string)field.GetValue(null);
                // The suffix after a matched base is kept: a URI such as API_SERVER_URI plus a
                // path becomes the local base plus that path, CDN URIs gain /cdn, and the
                // real-time URI uses ws.
                var target = targets.FirstOrDefault(pair => value != null && value.StartsWith(pair.Key));
                if (target.Key != null)
                    field.SetValue(null, target.Value + value.Substring(target.Key.Length));
            }
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    [CollectionDefinition("stub server")]
    public class StubServerCollection : ICollectionFixture<StubServer>
    {
    }
}

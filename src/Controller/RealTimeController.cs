using SocketIOClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace zenlavio.Controller
{
    /// <summary>
    /// Socket.IO connections to the real-time server's namespaces. Emits and disconnects run on
    /// the thread pool, so callers may wait on them from any thread.
    /// </summary>
    public static class RealTimeController
    {
        public static SocketIO GetSocket(string namespaceUri, Dictionary<string, string> query)
        {
            return new SocketIO(namespaceUri, new SocketIOOptions { Query = query });
        }

        public static async Task ConnectAsync(SocketIO socket, Dictionary<string, Action<SocketIOResponse>> handlers)
        {
            foreach (var handler in handlers)
                socket.On(handler.Key, handler.Value);
            await socket.ConnectAsync().ConfigureAwait(false);
        }

        public static async Task EmitAsync(SocketIO socket, string eventName, object data)
        {
            if (socket != null && socket.Connected)
                await Task.Run(() => socket.EmitAsync(eventName, data)).ConfigureAwait(false);
        }

        public static async Task DisconnectFromClientAsync(SocketIO socket)
        {
            if (socket != null && socket.Connected)
                await Task.Run(() => socket.DisconnectAsync()).ConfigureAwait(false);
        }
    }
}

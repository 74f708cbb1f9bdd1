/*
 * Serves files under the application base directory over plain HTTP GET, from a TcpListener bound
 * to the address NetWorkHelper gives for one network interface type. startAsync and Stop swap the
 * listener, its address and its adapter together under one lock. Accept runs on a pool task for
 * each listener and hands every connection to Serve on a task of its own. Accept ends when Stop
 * closes its listener. GetDownloadURL builds links against the bound address, or against the
 * type's current address when nothing is bound.
 */
using Cs.Common;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Cs.Http
{
    /// <summary>
    /// Serves GET of the files under the application base directory, for the devices to download,
    /// at NetWorkHelper's address and the ZALVETIA_HTTP_PORT setting (8090 by default).
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// The port is fixed when the class is first used, and every listener and every URL uses
        /// it.
        /// </summary>
        private static readonly int Port = NetWorkHelper.PortSetting("ZALVETIA_HTTP_PORT", 8090);

        /// <summary>
        /// Guards listener, boundAddress and boundAdapter. startAsync calls Stop while already
        /// holding it, which works because C# locks are reentrant.
        /// </summary>
        private static readonly object gate = new object();
        /// <summary>
        /// Kept from the last startAsync so that GetDownloadURL can look up an address when no
        /// server is bound.
        /// </summary>
        private static NetworkInterfaceType interfaceType = NetworkInterfaceType.Wireless80211;
        private static TcpListener? listener;
        private static IPAddress? boundAddress;
        private static NetworkInterface? boundAdapter;

        /// <summary>
        /// Starts serving at the type's current address; a second call rebinds only when that
        /// address changed.
        /// </summary>
        public static Task startAsync(NetworkInterfaceType type)
        {
            lock (gate)
            {
                interfaceType = type;
                var (address, adapter) = NetWorkHelper.GetLocalAddress(type);
                // Already listening on the same address, so the running listener is kept. A
                // different address, or no listener, falls through to a rebind.
                if (listener != null && address.Equals(boundAddress))
                {
                    return Task.CompletedTask;
                }
                // Closing the old listener makes its Accept loop throw and end.
                Stop();
                try
                {
                    // Binding to the adapter's own address means the server answers only on that
                    // interface.
                    listener = new TcpListener(address, Port);
                    listener.Start();
                }
                catch (SocketException e)
                {
                    // the address or port can't be had now; the next network change tries again
                    LogHelper.WriteLog(e);
                    // Nothing stays referenced, so Stop and GetDownloadURL treat the server as not
                    // running.
                    listener = null;
                    return Task.CompletedTask;
                }
                (boundAddress, boundAdapter) = (address, adapter);
                // Accept gets this listener through a local rather than the field, so a later
                // rebind can't swap it out from under the running loop.
                var current = listener;
                // The returned task completes only when this listener stops, so a caller that
                // awaits it waits for the whole time it serves.
                return Task.Run(() => Accept(current));
            }
        }

        /// <summary>
        /// Stops serving when the server is bound to that adapter.
        /// </summary>
        public static Task stopAsync(NetworkInterface adapter)
        {
            lock (gate)
            {
                // Adapters are matched by Id, so another NetworkInterface object for the same
                // adapter still matches. A call for a different adapter leaves the server running.
                if (boundAdapter != null && boundAdapter.Id == adapter.Id)
                {
                    Stop();
                }
            }
            return Task.CompletedTask;
        }

        internal static void Stop()
        {
            lock (gate)
            {
                listener?.Stop();
                (listener, boundAddress, boundAdapter) = (null, null, null);
            }
        }

        /// <summary>
        /// The URL of a file given relative to the application base directory, with '\' or '/'
        /// between segments, each escaped.
        /// </summary>
        public static string GetDownloadURL(string relativePath)
        {
            // Read without the lock. When the server has just stopped, the field is null and the
            // address is looked up again.
            var address = boundAddress ?? NetWorkHelper.GetLocalAddress(interfaceType).Item1;
            // Empty segments are dropped and the rest escaped one by one, so "/videos//a b.mp4"
            // becomes "videos/a%20b.mp4".
            var segments = relativePath.Split('\\', '/').Where(s => s.Length > 0).Select(Uri.EscapeDataString);
            return $"http://{address}:{Port}/{string.Join("/", segments)}";
        }

        private static void Accept(TcpListener server)
        {
            try
            {
                while (true)
                {
                    // Blocks until a client connects. Each connection is served on its own task,
                    // so a slow download doesn't hold up the next one.
                    var client = server.AcceptTcpClient();
                    Task.Run(() => Serve(client));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // stopped
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    // Only the request line is used: "GET /a%20b.mp4 HTTP/1.1" splits into method,
                    // target and version.
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var request = (reader.ReadLine() ?? "").Split(' ');
                    // Reads and discards the header lines up to the blank line that ends them.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string root = Path.GetFullPath(FileUtils.GetAppDomainBaseDire());
                    // The target is unescaped and resolved against root, and GetFullPath collapses
                    // ".." segments. A path that doesn't begin with root is turned away below. A
                    // request line with no target gives an empty path, which fails File.Exists.
                    string path = request.Length > 1
                        ? Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request[1].TrimStart('/'))))
                        : "";
                    // A wrong or empty method, a path outside root and a missing file all get the
                    // same empty 404.
                    if (request[0] != "GET" || !path.StartsWith(root) || !File.Exists(path))
                    {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
                        return;
                    }
                    using var file = File.OpenRead(path);
                    // Content-Length is the file's length and Connection is close, so each
                    // connection serves exactly one file.
                    stream.Write(Encoding.ASCII.GetBytes(
                        $"HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: {file.Length}\r\nConnection: close\r\n\r\n"));
                    file.CopyTo(stream);
                }
                catch (IOException e)
                {
                    // A client dropping mid-transfer surfaces here as an IOException. It is
                    // logged, and the using blocks dispose the connection.
                    LogHelper.WriteLog(e);
                }
            }
        }
    }
}

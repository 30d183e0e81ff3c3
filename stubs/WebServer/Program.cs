// Stand-in for the update server and the web message service (not the real servers). On 127.0.0.1:<port>
// it serves the files of its data folder:
//   GET /update/version          update.json, the newest version: {Version, Description, UpgradeInfos, PackageName}
//   GET /update/package/<name>   the package file <name>
//   GET /message                 messages.json, the messages: [{Id, Title, Content, Url, PublishTime}, ...]
// Usage: SelneTro.WebServer <port> [dataFolder, default: the Data folder beside the program]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SelneTro.Stubs.WebServer
{
    public sealed class WebServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly string _folder;

        public WebServer(int port, string folder)
        {
            _folder = folder;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string[] request = (reader.ReadLine() ?? "").Split(' ');
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]) : "";
                    string file = null;
                    if (path == "/update/version")
                        file = "update.json";
                    else if (path.StartsWith("/update/package/"))
                        file = Path.GetFileName(path.Substring("/update/package/".Length));
                    else if (path == "/message")
                        file = "messages.json";
                    file = string.IsNullOrEmpty(file) ? null : Path.Combine(_folder, file);

                    if (request[0] != "GET" || file == null || !File.Exists(file))
                    {
                        Head(stream, "404 Not Found", "text/plain", 0);
                        return;
                    }
                    using (FileStream content = File.OpenRead(file))
                    {
                        Head(stream, "200 OK", file.EndsWith(".json") ? "application/json; charset=utf-8" : "application/octet-stream", content.Length);
                        content.CopyTo(stream);
                    }
                }
                catch (Exception)
                {
                    // A broken request or a client that went away: the connection is dropped.
                }
            }
        }

        private static void Head(Stream stream, string status, string type, long length)
        {
            byte[] head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: {type}\r\nContent-Length: {length}\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            using (new WebServer(port, folder))
            {
                Console.WriteLine($"Update server and web message service stand-in on 127.0.0.1:{port}, serving {folder}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

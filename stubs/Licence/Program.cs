// Stand-in for the licence server (not the real server). It grants nothing: on 127.0.0.1:<port> it reads one
// JSON line per connection, {Action: activate | offline | check, LicenseCode, MachineCode, ActivationCode, Key},
// and answers one line {Ok: false, Message}, the refusal of that action.
// Usage: SelneTro.Licence <port>
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelneTro.Stubs.Licence
{
    public sealed class LicenceServer : IDisposable
    {
        private readonly TcpListener _listener;

        public LicenceServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => _listener.Stop();

        private static string Refusal(string line)
        {
            string action;
            try
            {
                action = (string)JObject.Parse(line ?? string.Empty)["Action"];
            }
            catch (JsonException)
            {
                action = null;
            }
            string message = action == "activate" ? "This license code cannot be activated."
                : action == "offline" ? "This activation code is not valid for this license code and machine."
                : action == "check" ? "This license is not valid."
                : "Bad request.";
            return new JObject { ["Ok"] = false, ["Message"] = message }.ToString(Formatting.None);
        }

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

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    string line = new StreamReader(stream, Encoding.UTF8).ReadLine();
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                    writer.WriteLine(Refusal(line));
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SelneTro.Licence <port>");
                return 2;
            }
            using (new LicenceServer(port))
                Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

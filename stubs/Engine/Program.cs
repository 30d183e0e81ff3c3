// Stand-in for the native render engine (SolreVioSelneTroServer). It renders nothing: it listens on
// 127.0.0.1:<port>, reads one JSON line per batch ([{Command, Content, NeedResult}, ...]) and answers
// each batch with one line. It keeps the values the program reads back (timeline length, play state,
// position, volume) and writes a blank placeholder where a frame, thumbnail, screenshot or export path
// is asked for. Usage: SolreVioSelneTroServer <port> [name] [cacheFolder] [reportFolder] [debug]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SelneTro.Stubs.Engine
{
    public static class Program
    {
        // A 1x1 white PNG.
        private static readonly byte[] BlankPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
            0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
            0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
            0x44, 0xAE, 0x42, 0x60, 0x82
        };

        private static readonly string[] PathKeys = { "OutFile", "OutPath", "ImageOutPath", "ImagePath", "SavePath", "ExportPath", "FilePath" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp" };
        private static readonly object Lock = new object();
        private static bool _debug;

        public static long TotalFrame { get; private set; }
        public static long Position { get; private set; }
        public static bool Playing { get; private set; }
        public static int Volume { get; private set; } = 100;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: SolreVioSelneTroServer <port> [name] [cache] [report] [debug]");
                return 2;
            }
            _debug = args.Length > 4 && (args[4] == "1" || args[4].Equals("true", StringComparison.OrdinalIgnoreCase));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), new UTF8Encoding(false)))
            using (var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" })
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (_debug)
                        Console.WriteLine(line);
                    bool quit;
                    writer.WriteLine(Answer(line, out quit));
                    if (quit)
                        Environment.Exit(0);
                }
            }
        }

        /// <summary>Handles one batch and returns the answer of its last command ("true" for an empty batch).</summary>
        public static string Answer(string line, out bool quit)
        {
            quit = false;
            string answer = "true";
            lock (Lock)
            {
                foreach (JObject item in JArray.Parse(line).OfType<JObject>())
                {
                    string command = (string)item["Command"] ?? string.Empty;
                    answer = Handle(command, item["Content"] as JObject);
                    quit |= command == "Quit";
                }
            }
            return answer;
        }

        private static string Handle(string command, JObject content)
        {
            if (content != null)
                Keep(command, content);
            if (command.Contains("Play"))
                Playing = true;
            else if (command.Contains("Pause"))
                Playing = false;
            else if (command.Contains("Stop"))
            {
                Playing = false;
                Position = 0;
            }

            if (command == "GetOpenGLInfo")
                return "{\"Version\":\"3.3\",\"IsSupport\":true}";
            if (command == "GetHardwareInfo")
                return "{\"Processors\":" + Environment.ProcessorCount + "}";
            if (!command.StartsWith("Get"))
                return "true";
            if (command.Contains("Volume"))
                return Volume.ToString();
            if (command.Contains("Position") || command.Contains("CurrentFrame"))
                return Position.ToString();
            if (command.Contains("Status") || command.Contains("State"))
                return Playing ? "1" : "0";
            if (command.Contains("Total") || command.Contains("Length") || command.Contains("Duration"))
                return TotalFrame.ToString();
            return "true";
        }

        private static void Keep(string command, JObject content)
        {
            foreach (JProperty property in content.Properties())
            {
                string name = property.Name;
                if (PathKeys.Contains(name) && property.Value.Type == JTokenType.String)
                    WritePlaceholder((string)property.Value);
                else if (name == "Volume" && command.Contains("Volume") && int.TryParse(property.Value.ToString(), out int volume))
                    Volume = volume;
                else if ((name == "Position" || name == "Frame") && command.Contains("Seek") && long.TryParse(property.Value.ToString(), out long position))
                    Position = position;
                else if ((name == "TotalFrame" || name == "Length" || name == "Duration") && long.TryParse(property.Value.ToString(), out long total))
                    TotalFrame = total;
            }
        }

        private static void WritePlaceholder(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            bool image = ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());
            File.WriteAllBytes(path, image ? BlankPng : new byte[0]);
        }
    }
}

// Stand-in for the native render engine (SolreVioSelneTroServer). It renders nothing: it listens on
// 127.0.0.1:<port>, reads one JSON line per batch ([{Command, Content, NeedResult}, ...]) and answers
// each batch with one line. It keeps the timeline it is sent (see Edit) and answers its length from it, keeps the
// play state, position and volume, and writes a blank placeholder where a frame, thumbnail, screenshot or export
// path is asked for. Usage: SolreVioSelneTroServer <port> [name] [cacheFolder] [reportFolder] [debug]
using System;
using System.Collections.Generic;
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

        /// <summary>The timeline's length: the end of the main track or of the latest other clip or track.</summary>
        public static long TotalFrame => Math.Max(MainTrack.Sum(c => c.Value), Ends.Values.DefaultIfEmpty(0).Max());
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
            if (command.StartsWith("Player"))
                return Player(command.Substring(6), content);
            if (command.StartsWith("CM_EXPORT_"))
                return Export(command, content);
            if (content != null)
            {
                Keep(command, content);
                Edit(command, content);
            }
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
            }
        }

        // ---- Timeline. The simple track's main track (CM_CLIP_*) is a playlist of clips laid end to end, each
        // Out - In + 1 frames long; its text, animation and audio clips (CM_TEXT_*, CM_ANIMATION_*, CM_AUDIO_*) end at
        // their last frame + 1; a professional track (PT_SetTrack, PT_RemoveTrack) ends with its last clip. ----
        private static List<KeyValuePair<string, long>> MainTrack = new List<KeyValuePair<string, long>>();
        private static Dictionary<string, long> Ends = new Dictionary<string, long>();

        private static void Edit(string command, JObject content)
        {
            string id = (string)content["ID"];
            int at = MainTrack.FindIndex(c => c.Key == id);
            if (at < 0 && command.StartsWith("CM_CLIP_") && command != "CM_CLIP_ADD")
                return; // a clip the engine does not hold
            switch (command)
            {
                case "CM_CLIP_ADD":
                    MainTrack.Insert(Math.Min((int)content["Index"], MainTrack.Count), Clip(content));
                    break;
                case "CM_CLIP_DELETE":
                    MainTrack.RemoveAt(at);
                    break;
                case "CM_CLIP_MOVE":
                    KeyValuePair<string, long> moved = MainTrack[at];
                    MainTrack.RemoveAt(at);
                    MainTrack.Insert((int)content["To"], moved);
                    break;
                case "CM_CLIP_TRIM":
                case "CM_CLIP_SPEED":
                case "CM_CLIP_REVERSE":
                    MainTrack[at] = Clip(content);
                    break;
                case "CM_TEXT_ADD":
                case "CM_TEXT_ALTER":
                case "CM_ANIMATION_ADD":
                case "CM_ANIMATION_ALTER":
                    Ends[id] = (long)content["End"] + 1;
                    break;
                case "CM_AUDIO_ADD":
                case "CM_AUDIO_ALTER":
                    Ends[(string)content["Clip"]["ID"]] = (long)content["Clip"]["EndTime"] + 1;
                    break;
                case "CM_TEXT_DELETE":
                case "CM_ANIMATION_DELETE":
                    Ends.Remove(id);
                    break;
                case "CM_AUDIO_DELETE":
                    Ends.Remove((string)content["Clip"]["ID"]);
                    break;
                case "PT_SetTrack":
                    Ends[(string)content["Track"]["ID"]] = content["Track"]["Clips"].Select(c => (long)c["EndTime"] + 1).DefaultIfEmpty(0).Max();
                    break;
                case "PT_RemoveTrack":
                    Ends.Remove((string)content["TrackID"]);
                    break;
            }
        }

        private static KeyValuePair<string, long> Clip(JObject content) =>
            new KeyValuePair<string, long>((string)content["ID"], (long)content["Out"] - (long)content["In"] + 1);

        private static void ClearTimeline()
        {
            MainTrack = new List<KeyValuePair<string, long>>();
            Ends = new Dictionary<string, long>();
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

        // ---- Preview player (SelneTro.PreviewService.PreviewManager): the "Player..." commands. ----
        private static double _fps = 25;
        private static double _carry;
        private static DateTime _last = DateTime.UtcNow;

        private static string Player(string command, JObject content)
        {
            Advance();
            long frame = Math.Max(0, Math.Min((long?)content?["Frame"] ?? Position, TotalFrame));
            try
            {
                switch (command)
                {
                    case "Open":
                        _fps = (double?)content?["Fps"] ?? 25;
                        Playing = false;
                        break;
                    case "Clear":
                    case "Reset":
                        Playing = false;
                        Position = 0;
                        if (command == "Clear")
                            ClearTimeline();
                        break;
                    case "PrePlay":
                    case "Seek":
                    case "FullScreen":
                        Position = frame;
                        break;
                    case "Play":
                        Position = Position >= TotalFrame ? 0 : Position;
                        Playing = TotalFrame > 0;
                        break;
                    case "Pause":
                        Playing = false;
                        break;
                    case "Stop":
                        Playing = false;
                        Position = 0;
                        break;
                    case "SetVolume":
                        Volume = (int)content["Volume"];
                        break;
                    case "Material":
                        ClearTimeline();
                        MainTrack.Add(new KeyValuePair<string, long>((string)content["Source"], (long)content["Length"]));
                        Position = 0;
                        Playing = false;
                        break;
                    case "Load":
                        JObject saved = JObject.Parse(File.ReadAllText((string)content["ProjectFile"]));
                        MainTrack = saved["MainTrack"].ToObject<List<KeyValuePair<string, long>>>();
                        Ends = saved["Ends"].ToObject<Dictionary<string, long>>();
                        Position = 0;
                        Playing = false;
                        break;
                    case "Save":
                        File.WriteAllText((string)content["ProjectFile"], JObject.FromObject(new { MainTrack, Ends, Volume }).ToString());
                        break;
                    case "Screenshot":
                    case "ViewImage":
                        WritePlaceholder((string)content["OutFile"]);
                        break;
                    case "GetState":
                        return new JObject { ["Playing"] = Playing, ["Position"] = Position, ["TotalFrame"] = TotalFrame, ["Volume"] = Volume }.ToString(Newtonsoft.Json.Formatting.None);
                }
                return "true";
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is Newtonsoft.Json.JsonException || ex is ArgumentException)
            {
                return "false";
            }
        }

        /// <summary>Moves the position on by the time passed while playing; playback halts at the end of the timeline.</summary>
        private static void Advance()
        {
            DateTime now = DateTime.UtcNow;
            _carry = Playing ? _carry + (now - _last).TotalSeconds * _fps : 0;
            _last = now;
            long step = (long)_carry;
            _carry -= step;
            if (!Playing)
                return;
            Position = Math.Min(Position + step, TotalFrame);
            Playing = Position < TotalFrame;
        }

        // ---- Export (SelneTro.FFmpeg.Impl.FFmpegImpl.Export): CM_EXPORT_START renders in the background, 5% every
        // 100 ms, and writes a blank file at SavePath at 100%; CM_EXPORT_GET_PROGRESS answers {Percent, State, Message}
        // (State Running, Done, Cancelled or Error); CM_EXPORT_CANCEL stops the render before it writes anything. ----
        private static double _exportPercent;
        private static string _exportState = "None", _exportMessage = "";
        private static int _exportRun;

        private static string Export(string command, JObject content)
        {
            if (command == "CM_EXPORT_START")
            {
                string path = (string)content?["SavePath"];
                int run = ++_exportRun;
                _exportPercent = 0;
                _exportMessage = "";
                _exportState = string.IsNullOrEmpty(path) ? "Error" : "Running";
                if (_exportState == "Error")
                    return "false";
                new Thread(() => Render(run, path)) { IsBackground = true }.Start();
                return "true";
            }
            if (command == "CM_EXPORT_CANCEL")
            {
                _exportRun++;
                _exportState = _exportState == "Running" ? "Cancelled" : _exportState;
                return "true";
            }
            return new JObject { ["Percent"] = _exportPercent, ["State"] = _exportState, ["Message"] = _exportMessage }.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static void Render(int run, string path)
        {
            for (int percent = 5; ; percent += 5)
            {
                Thread.Sleep(100);
                lock (Lock)
                {
                    if (run != _exportRun)
                        return;
                    if (percent < 100)
                    {
                        _exportPercent = percent;
                        continue;
                    }
                    try
                    {
                        WritePlaceholder(path);
                        _exportPercent = 100;
                        _exportState = "Done";
                    }
                    catch (Exception ex)
                    {
                        _exportState = "Error";
                        _exportMessage = ex.Message;
                    }
                    return;
                }
            }
        }
    }
}

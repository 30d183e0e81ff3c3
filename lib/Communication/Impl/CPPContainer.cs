/*
 * Starts and talks to the engine processes, one per resolved port. Unknown, MainServerPort and
 * GetPlayerMainPreview all share the CutMain endpoint, and each endpoint holds its process, TCP
 * client, line reader and line writer. Start launches the process if none is running and then
 * connects, retrying until the engine listens. Send calls Start, writes one JSON line and reads
 * one line back under the endpoint's lock, so calls on one port run one at a time. Stop asks the
 * engine to quit, kills it after five seconds, and clears the endpoint, while SendAsync runs Send
 * on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Communication.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Communication.Impl
{
    /// <summary>
    /// Runs one engine program per port and talks to it over TCP on loopback: one JSON line out, one line back.
    /// Settings: CppServerPath (the program), CppServerIp (default 127.0.0.1), CppBasePort (default 27200; port = base + (int)EPort).
    /// </summary>
    public class CPPContainer : IPCContainer
    {
        /// <summary>
        /// The state of one engine. Close empties the connection fields, and Stop also drops the
        /// process.
        /// </summary>
        private class Endpoint
        {
            public Process Process;
            public TcpClient Client;
            public StreamReader Reader;
            public StreamWriter Writer;
        }

        private readonly ILog _logger;
        private readonly string _cachePath;
        /// <summary>
        /// Passed to the engine unchanged as its last command-line argument.
        /// </summary>
        private readonly string _isDebug;
        private readonly string _appPath;
        private readonly string _rptFullPath;
        /// <summary>
        /// Keyed by resolved port only. Entries are created on first use and never removed, and
        /// each entry is locked on its own for start, send and stop.
        /// </summary>
        private readonly Dictionary<EPort, Endpoint> _endpoints = new Dictionary<EPort, Endpoint>();

        public CPPContainer(ILog logger, string cachePath, string isDebug, string appPath, string rptFullPath)
        {
            _logger = logger;
            _cachePath = cachePath;
            _isDebug = isDebug;
            _appPath = appPath;
            _rptFullPath = rptFullPath;
        }

        public string HardwareInfo { get; private set; }

        public static int PortNumber(EPort port)
        {
            // A missing, unreadable or non-positive setting gives 27200. For example, Preview
            // becomes 27202, and Unknown, like CutMain, becomes 27201.
            int.TryParse(ConfigurationManager.AppSettings["CppBasePort"], out int basePort);
            return (basePort > 0 ? basePort : 27200) + (int)Resolve(port);
        }

        private static EPort Resolve(EPort port) => port == EPort.Unknown || port == EPort.MainServerPort || port == EPort.GetPlayerMainPreview ? EPort.CutMain : port;

        private Endpoint Get(EPort port)
        {
            lock (_endpoints)
            {
                // Resolving before the lookup makes aliases share one entry, so MainServerPort and
                // CutMain use the same process and connection.
                if (!_endpoints.TryGetValue(Resolve(port), out Endpoint endpoint))
                    _endpoints[Resolve(port)] = endpoint = new Endpoint();
                return endpoint;
            }
        }

        public void Start(EPort port)
        {
            Endpoint endpoint = Get(port);
            lock (endpoint)
            {
                // A process that has exited is replaced. Its old connection is closed first so the
                // client check below connects to the new engine.
                if (endpoint.Process == null || endpoint.Process.HasExited)
                {
                    Close(endpoint);
                    string exe = ConfigurationManager.AppSettings["CppServerPath"];
                    if (string.IsNullOrEmpty(exe))
                        exe = "SolreVioSelneTroServer.exe";
                    if (!Path.IsPathRooted(exe))
                        exe = Path.Combine(_appPath ?? AppDomain.CurrentDomain.BaseDirectory, exe);
                    // The arguments are the TCP port, the resolved port name, the quoted cache and
                    // report folders, and the debug text. Trailing slashes are trimmed because a
                    // backslash before a closing quote would escape the quote when Windows parses
                    // the arguments.
                    string args = $"{PortNumber(port)} {Resolve(port)} \"{_cachePath?.TrimEnd('\\', '/')}\" \"{_rptFullPath?.TrimEnd('\\', '/')}\" {_isDebug}";
                    // Under Mono on Unix, the engine file is run through mono, with its path as
                    // mono's first argument.
                    bool mono = Type.GetType("Mono.Runtime") != null && Environment.OSVersion.Platform == PlatformID.Unix;
                    var info = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\" {args}" : args)
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    endpoint.Process = Process.Start(info);
                    _logger?.Log(LogType.INF, $"engine {Resolve(port)} started on port {PortNumber(port)}, pid {endpoint.Process.Id}.");
                }
                // A live process with a connection needs nothing more. Send calls Start every
                // time, so this return is the usual path.
                if (endpoint.Client != null)
                    return;
                endpoint.Client = Connect(PortNumber(port), endpoint.Process);
                var stream = endpoint.Client.GetStream();
                endpoint.Reader = new StreamReader(stream, new UTF8Encoding(false));
                // AutoFlush sends each line at once, and NewLine is a bare \n to match the
                // one-line-per-message exchange.
                endpoint.Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            }
        }

        private static TcpClient Connect(int port, Process process)
        {
            string ip = ConfigurationManager.AppSettings["CppServerIp"];
            // The engine may still be starting, so connecting is retried every 100 ms for up to 60
            // seconds. It stops early if the process exits, and then the SocketException is
            // rethrown.
            DateTime until = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    return new TcpClient(string.IsNullOrEmpty(ip) ? "127.0.0.1" : ip, port);
                }
                catch (SocketException)
                {
                    if (process.HasExited || DateTime.Now > until)
                        throw;
                    Thread.Sleep(100);
                }
            }
        }

        public void Stop(EPort port)
        {
            Endpoint endpoint = Get(port);
            lock (endpoint)
            {
                try
                {
                    // Limits the wait for the quit reply to five seconds.
                    if (endpoint.Client != null)
                        endpoint.Client.ReceiveTimeout = 5000;
                    endpoint.Writer?.WriteLine(BuildCommand(MovieCommand.Quit, null, false).ToLine());
                    // The reply is read only to wait for it. Any failure in this block is logged,
                    // and shutdown carries on.
                    endpoint.Reader?.ReadLine();
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.WRN, $"engine {Resolve(port)} quit failed.", ex);
                }
                // WaitForExit(5000) returning false means the engine is still running, so it is
                // killed and then waited on without a limit.
                if (endpoint.Process != null && !endpoint.Process.WaitForExit(5000))
                {
                    endpoint.Process.Kill();
                    endpoint.Process.WaitForExit();
                }
                Close(endpoint);
                // With Process null, the next Start launches a fresh engine.
                endpoint.Process = null;
            }
        }

        public void StopAll()
        {
            List<EPort> ports;
            lock (_endpoints)
                ports = new List<EPort>(_endpoints.Keys);
            foreach (EPort port in ports)
                Stop(port);
        }

        public bool ExistServer(EPort port)
        {
            Endpoint endpoint = Get(port);
            // Asking creates an empty entry for the port but starts nothing. The answer is true
            // only when a connection exists and the process is alive.
            lock (endpoint)
                return endpoint.Client != null && endpoint.Process != null && !endpoint.Process.HasExited;
        }

        public void LoadHardwareInfo()
        {
            // ResourcePort is not an alias, so it has its own engine, started on first send. No
            // answer within 10 seconds throws TimeoutException.
            HardwareInfo = Send(EPort.ResourcePort, BuildCommand(MovieCommand.GetHardwareInfo, null, true), 10000);
            _logger?.Log(LogType.INF, "hardware info:" + HardwareInfo);
        }

        public CommandModel BuildCommand(MovieCommand command, object content, bool needResult)
        {
            var model = new CommandModel();
            // The engine receives the enum member's name, for example CM_EXPORT_START.
            model.Commands.Add(new CommandItem { Command = command.ToString(), Content = content, NeedResult = needResult });
            return model;
        }

        /// <summary>Sends the batch (starting the port's engine if needed) and returns its answer.</summary>
        public string Send(EPort port, CommandModel command, int timeout)
        {
            Endpoint endpoint = Get(port);
            // Monitor locks are re-entrant on one thread, so Start taking the same endpoint lock
            // inside does not block.
            lock (endpoint)
            {
                Start(port);
                // A timeout of zero or less becomes 0, which makes the read wait without limit.
                endpoint.Client.ReceiveTimeout = timeout > 0 ? timeout : 0;
                endpoint.Writer.WriteLine(command.ToLine());
                try
                {
                    // ReadLine returns null when the engine has closed the connection.
                    return endpoint.Reader.ReadLine();
                }
                catch (IOException)
                {
                    // A timed-out read leaves the stream out of step; drop the connection.
                    Close(endpoint);
                    // Any IOException on the read is reported as a TimeoutException. Client is now
                    // null, so the next Send reconnects through Start.
                    throw new TimeoutException($"engine {Resolve(port)} gave no answer in {timeout} ms.");
                }
            }
        }

        public void SendAsync(EPort port, CommandModel command, Action<string> callback)
        {
            Task.Run(() =>
            {
                string result = null;
                try
                {
                    // Uses a fixed two-minute timeout. Errors are logged rather than thrown to the
                    // caller.
                    result = Send(port, command, 120000);
                }
                catch (Exception ex)
                {
                    _logger?.Log(LogType.ERROR, $"send to engine {Resolve(port)} failed.", ex);
                }
                // The callback runs on a pool thread and gets null after a failure.
                callback?.Invoke(result);
            });
        }

        private static void Close(Endpoint endpoint)
        {
            // Closing the client also closes its stream, so the reader and writer are simply
            // dropped.
            endpoint.Client?.Close();
            endpoint.Client = null;
            endpoint.Reader = null;
            endpoint.Writer = null;
        }
    }
}

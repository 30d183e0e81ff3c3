/*
 * Checks the building blocks the other test classes lean on: CPPContainer starting an engine,
 * answering commands over its loopback port and shutting it down; the Host dependency container's
 * singleton, transient and unregistered lookups; and the Log4Net logger's file output. Each test
 * makes its own temp folder so log files and rendered frames do not mix.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Newtonsoft.Json;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.LogFactory.Impl.Log4Net;
using Xunit;

// The tests share one DI host and start engine stand-ins on the same loopback ports: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelneTro.Tests
{
    [Collection("Host")]
    public class InfraTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void CppContainer_starts_engine_gets_answers_and_StopAll_ends_it()
        {
            string folder = NewFolder();
            var cpp = new CPPContainer(new Log4NetImpl(folder), folder, null, AppDomain.CurrentDomain.BaseDirectory, folder);
            try
            {
                // Starting the CutMain engine is expected to make MainServerPort report a server
                // as well.
                cpp.Start(EPort.CutMain);
                Assert.True(cpp.ExistServer(EPort.MainServerPort));

                string reply = cpp.Send(EPort.CutMain, cpp.BuildCommand(MovieCommand.GetOpenGLInfo, null, false), 10000);
                Assert.True(JsonConvert.DeserializeObject<CheckOpenGlInfoResp>(reply).IsSupport);

                string frame = Path.Combine(folder, "frame.png");
                // Combine adds the built command to a batch; the batch is sent on EPort.Unknown
                // and still gets a reply that reads as true, after which the frame file exists.
                var batch = new CommandModel();
                batch.Combine(cpp.BuildCommand(MovieCommand.CM_EFFECTS_GET_BACKGROUND_BY_FRAME, new { OutFile = frame }, true));
                Assert.True(cpp.Send(EPort.Unknown, batch, 10000).ToBoolean());
                Assert.True(File.Exists(frame));
            }
            finally
            {
                // StopAll runs even when an assertion fails, because the next test starts engines
                // on the same ports.
                cpp.StopAll();
            }
            Assert.False(cpp.ExistServer(EPort.CutMain));
            // A refused TCP connection shows nothing listens on the CutMain port any more.
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", CPPContainer.PortNumber(EPort.CutMain)).Close());
        }

        [Fact]
        public void Host_hands_back_registered_instances_and_nothing_else()
        {
            ILog logger = new Log4NetImpl(NewFolder());
            HostBuilder builder = Host.CreateBuilder(services =>
            {
                services.AddSingleton<ILog>(logger);
                services.AddTransient<CommandModel>(context => new CommandModel());
            });

            Assert.Same(logger, builder.ServiceContext.GetService<ILog>());
            // CreateBuilder also makes its context reachable as Host.Current.
            Assert.Same(logger, Host.Current.GetService<ILog>());
            Assert.NotSame(builder.ServiceContext.GetService<CommandModel>(), builder.ServiceContext.GetService<CommandModel>());
            // A type that was never registered gives null rather than an exception.
            Assert.Null(builder.ServiceContext.GetService<IPCContainer>());
        }

        [Fact]
        public void Log4Net_logger_writes_its_file()
        {
            string folder = NewFolder();
            new Log4NetImpl(folder).Log(LogType.ERROR, "engine did not answer", new TimeoutException("late"));

            // The logger writes SelneTro.log in the given folder, holding the level, the message
            // and the exception's message.
            string text = File.ReadAllText(Path.Combine(folder, "SelneTro.log"));
            Assert.Contains("ERROR", text);
            Assert.Contains("engine did not answer", text);
            Assert.Contains("late", text);
        }
    }
}

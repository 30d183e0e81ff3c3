/*
 * Tests the update, aspect ratio and message features against a local WebServer on the port read
 * from the UpdateServerUrl setting. Serve writes an update manifest, a random 1 MB package and one
 * message into a fresh folder and serves that folder. The update tests check version comparison,
 * download progress and completion, cancelling, a failed download and cleanup of the downloaded
 * package. The ratio tests read the shipped ratio list and check the size conversions, and the
 * message test checks the success and failure answers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using SelneTro.Bridge;
using SelneTro.Bridge.Routes;
using SelneTro.Bridge.SingleFlow.Message;
using SelneTro.Bridge.SingleFlow.Update;
using SelneTro.Common.Utls;
using SelneTro.LogFactory.ITF;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Models.DTO.WebMessageService;
using SelneTro.RatioService;
using SelneTro.Stubs.WebServer;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>Update, AspectRatio and WebResource.GetMessage jobs beneath Application, against the web server stand-in.</summary>
    [Collection("Host")]
    public class UpdateRatioMessageTests
    {
        private const string Package = "SelneTroSetup_2.1.0.exe";
        private static readonly ILog Log = new Log4NetImpl(PathUtils.LogPath);
        /// <summary>
        /// The place where the tests expect the downloaded package to be cached; the download and
        /// cleanup checks look here.
        /// </summary>
        private static readonly string Downloaded = Path.Combine(PathUtils.CachePath, "Update", Package);

        // The stand-in on the configured port, serving version 2.1.0 with a 1 MB package and one message.
        private static WebServer Serve(out string folder)
        {
            folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "update.json"),
                "{\"Version\":\"2.1.0\",\"Description\":\"Faster export\",\"UpgradeInfos\":[\"Faster export\",\"New filters\"],\"PackageName\":\"" + Package + "\"}");
            // 1 << 20 bytes, filled from a fixed seed, so the contents are the same on every run
            // and can be compared byte for byte after the download.
            byte[] package = new byte[1 << 20];
            new Random(7).NextBytes(package);
            File.WriteAllBytes(Path.Combine(folder, Package), package);
            File.WriteAllText(Path.Combine(folder, "messages.json"), "[{\"Id\":\"7\",\"Title\":\"New filters\",\"Content\":\"Try them\",\"PublishTime\":\"2024-05-01T00:00:00\"}]");
            // The port comes from the same UpdateServerUrl setting the controllers use, so they
            // reach this server. Disposing it stops the server.
            return new WebServer(new Uri(ConfigurationManager.AppSettings["UpdateServerUrl"]).Port, folder);
        }

        private static void WaitDownloadEnd(UpdateController controller)
        {
            // Polls every 50 ms for up to 60 seconds until CheckUpdate no longer reports a
            // download in progress, then fails the test if one is still running.
            for (DateTime until = DateTime.Now.AddSeconds(60); DateTime.Now < until && controller.CheckUpdate(new Version(2, 0)).IsDownLoading;)
                Thread.Sleep(50);
            Assert.False(controller.CheckUpdate(new Version(2, 0)).IsDownLoading);
        }

        [Fact]
        public void CheckUpdate_finds_an_update_for_an_older_version_and_none_for_the_current_one()
        {
            using (Serve(out _))
            {
                var controller = new UpdateController(Log);
                // 2.0.5 is older than the served 2.1.0, so an update is found, shown with a
                // leading V and listing the manifest's upgrade notes.
                UpdateResponseEntity older = controller.CheckUpdate(new Version(2, 0, 5));
                Assert.True(older.CheckUpdate);
                Assert.Equal("V2.1.0", older.UpdateVersionDisPlayStr);
                Assert.Equal(new[] { "Faster export", "New filters" }, older.UpgradeInfos);
                // 2.1.0.0 is the server's 2.1.0: missing parts count as 0.
                Assert.False(controller.CheckUpdate(new Version(2, 1, 0, 0)).CheckUpdate);
            }
            // Once the server is disposed, the check cannot reach it and reports no update even
            // for 1.0.
            Assert.False(new UpdateController(Log).CheckUpdate(new Version(1, 0)).CheckUpdate);
        }

        [Fact]
        public void StartDownload_reports_progress_and_leaves_the_package_ClearUp_removes_it()
        {
            using (Serve(out string folder))
            {
                var controller = new UpdateController(Log);
                var progress = new List<int>();
                var done = new ManualResetEventSlim();
                string path = null;
                Exception error = null;
                controller.Register(new UpdateRequestEntity
                {
                    UpdateProgressAction = progress.Add,
                    DownloadCompleteAction = (sender, e) => { path = ((UpdateService.CheckingUpdateLogic)sender).FullyDownLoadPath; done.Set(); },
                    DownloadErrorAction = e => { error = e; done.Set(); }
                });
                // StartDownload needs the package information that CheckUpdate fetches, so the
                // check comes first.
                controller.CheckUpdate(new Version(2, 0));
                controller.StartDownload();
                Assert.True(done.Wait(60000));
                Assert.Null(error);
                // More than one progress report is expected, ending at 100.
                Assert.True(progress.Count > 1);
                Assert.Equal(100, progress.Last());
                Assert.Equal(File.ReadAllBytes(Path.Combine(folder, Package)), File.ReadAllBytes(path));

                // Unregistered, the next download reports nothing.
                controller.Ungister();
                int reported = progress.Count;
                // The earlier download left the package in place, and this run also ends with it
                // on disk; only the callbacks are gone.
                controller.StartDownload();
                WaitDownloadEnd(controller);
                Assert.Equal(reported, progress.Count);
                Assert.True(File.Exists(Downloaded));

                controller.ClearUp();
                Assert.False(File.Exists(Downloaded));
            }
        }

        [Fact]
        public void A_cancelled_or_failed_download_leaves_no_package()
        {
            using (Serve(out string folder))
            {
                var controller = new UpdateController(Log);
                bool completed = false;
                Exception error = null;
                var failed = new ManualResetEventSlim();
                controller.Register(new UpdateRequestEntity
                {
                    UpdateProgressAction = p => controller.CancelDownload(),
                    DownloadCompleteAction = (sender, e) => completed = true,
                    DownloadErrorAction = e => { error = e; failed.Set(); }
                });
                controller.CheckUpdate(new Version(2, 0));
                controller.StartDownload();
                WaitDownloadEnd(controller);
                Assert.False(completed);
                Assert.Null(error);
                Assert.False(File.Exists(Downloaded));

                // Without the package on the server, the next download ends through the error
                // callback and leaves no file.
                File.Delete(Path.Combine(folder, Package));
                controller.StartDownload();
                Assert.True(failed.Wait(60000));
                Assert.NotNull(error);
                Assert.False(completed || File.Exists(Downloaded));
            }
        }

        [Fact]
        public void The_shipped_ratio_list_is_read_and_a_model_looked_up_by_its_shape()
        {
            IAspectRatioConfig config = AspectRatioConfigFactory.CreateInstance(Log);
            // The shipped list, in file order.
            Assert.Equal(new[] { "16:9", "9:16", "4:3", "3:4", "1:1", "4:5", "21:9" }, config.GetAspectRatio().Select(r => r.Name));
            // The lookup goes by shape: 1920×1080 reduces to 16:9. A 5:2 shape is not in the list,
            // so the lookup returns null.
            Assert.Equal("16:9", config.GetAspectRatioModel(new Size(1920, 1080)).Name);
            Assert.Equal("9:16", config.GetAspectRatioModel(new Size(9, 16)).Name);
            Assert.Null(config.GetAspectRatioModel(new Size(5, 2)));
            // A missing config file gives an empty list rather than an exception.
            Assert.Empty(new AspectRatioConfig(Log, Path.Combine(PathUtils.CachePath, "missing.json")).GetAspectRatio());
        }

        [Fact]
        public void ConvertSize_fits_the_ratio_in_the_area_and_ConvertResolution_keeps_the_short_side_in_even_pixels()
        {
            IResolutionConverter converter = ResolutionConverterFactory.CreateInstance();
            // The fit is limited by the tighter side: for 16:9 in 800×600, width 800 gives height
            // 450. For 9:16, height 600 gives width 600 × 9 / 16 = 337.5. A 0:0 ratio gives an
            // empty Size.
            Assert.Equal(new Size(800, 450), converter.ConvertSize(new Size(800, 600), new Size(16, 9)));
            Assert.Equal(new Size(337.5, 600), converter.ConvertSize(new Size(800, 600), new Size(9, 16)));
            Assert.Equal(new Size(), converter.ConvertSize(new Size(800, 600), new Size(0, 0)));

            // The short side stays as it is: 1080 × 21 / 9 = 2520 wide. For 9:16, 480 × 16 / 9 ≈
            // 853.3, and the test expects 854.
            Assert.Equal(new Size(2520, 1080), converter.ConvertResolution(new Size(1920, 1080), new Size(21, 9)));
            Assert.Equal(new Size(480, 854), converter.ConvertResolution(new Size(854, 480), new Size(9, 16)));
        }

        [Fact]
        public void GetMessage_answers_the_service_messages_and_fails_when_it_is_unreachable()
        {
            var controller = new MessageController(Log);
            using (Serve(out _))
            {
                ResponseEntity answer = controller.GetMessage(new RequestEntity { Path = WebResourceRoutes.GetMessage });
                // A Code of 1 means success; Data then holds the parsed list of messages.
                Assert.Equal(1, answer.Code);
                WebMessage message = Assert.Single((List<WebMessage>)answer.Data);
                Assert.Equal("New filters", message.Title);
                Assert.Equal(new DateTime(2024, 5, 1), message.PublishTime);
            }
            // With the server disposed, the same request comes back with Code 0 and the fixed
            // failure message instead of throwing.
            ResponseEntity failed = controller.GetMessage(new RequestEntity { Path = WebResourceRoutes.GetMessage });
            Assert.Equal(0, failed.Code);
            Assert.Equal("get message failed", failed.Msg);
        }
    }
}

/*
 * Drives ExportController, built over a CPPContainer engine connection and an FFmpegImpl, through
 * config lookup, size estimates, real exports, cancellation, failed writes and audio-trim checks.
 * The constructor wires the controller's four export callbacks to lists, so each test asserts on
 * what the completion, error, percent and time handlers received. Tests that touch the static
 * TrackUtil.Timeline or TrackLogic.Timeline rely on Dispose to replace both and to stop the
 * engines, so neither the timelines nor a running engine carry over to the next test in the shared
 * Host collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Bridge.SingleFlow.Export;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.FFmpeg.Impl;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The Export jobs through ExportController (built with the services the host would give it) and the engine stand-in.</summary>
    [Collection("Host")]
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance under the temp path holds the log, the engine's files
        /// and every export target, so tests do not see each other's output.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
        private readonly CPPContainer _cpp;
        private readonly ExportController _export;
        private readonly List<double> _percents = new List<double>();
        private readonly List<string> _times = new List<string>(), _errors = new List<string>();
        private readonly List<bool> _completes = new List<bool>();

        public ExportTests()
        {
            Directory.CreateDirectory(_folder);
            var log = new Log4NetImpl(_folder);
            _cpp = new CPPContainer(log, _folder, null, AppDomain.CurrentDomain.BaseDirectory, _folder);
            _export = new ExportController(log, _cpp, new FFmpegImpl(log, _cpp));
            // The order is completion, error, percent, time; the lists only grow, so a test that
            // exports twice must clear them between runs, as the failure test does.
            _export.SetExportEvent(_completes.Add, _errors.Add, _percents.Add, _times.Add);
        }

        public void Dispose()
        {
            _cpp.StopAll();
            // Both static timelines are replaced because the CanTrimAudio tests fill them, and
            // later tests would otherwise read those clips.
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            ProjectService.ProfessionalTrack.Logic.Track.TrackLogic.Timeline = new ProTimeline();
        }

        private System.Threading.Tasks.Task Export(string savePath)
        {
            // The MP4 platform for the default ratio; the export then takes its first preset and
            // its first audio and video encoder, with the "00:00:10" time argument, rendered on
            // the CutOfRender port.
            ExportConfigPlatformType mp4 = _export.LoadExportConfig(new AspectRatioModel()).First(p => p.Name == "MP4");
            return _export.ExportAsync(savePath, mp4, mp4.Items[0], mp4.AudioDecoders[0], mp4.VideoDecoders[0], 1, "00:00:10", false, true, EPort.CutOfRender, new AspectRatioModel(), false);
        }

        [Fact]
        public void LoadExportConfig_gives_each_ratio_its_presets_and_the_formats_their_encoders()
        {
            var wide = _export.LoadExportConfig(new AspectRatioModel()).First(p => p.Name == "MP4");
            var tall = _export.LoadExportConfig(new AspectRatioModel { Name = "9:16", Width = 9, Height = 16 }).First(p => p.Name == "MP4");
            // The default ratio ends its MP4 presets at 1920x1080 and 9:16 ends at 1080x1920, so
            // the portrait list swaps width and height.
            Assert.Equal(new[] { 1920, 1080 }, new[] { wide.Items.Last().Width, wide.Items.Last().Height });
            Assert.Equal(new[] { 1080, 1920 }, new[] { tall.Items.Last().Width, tall.Items.Last().Height });
            Assert.All(tall.Items, item => Assert.Equal(128, item.AudioBitrate));

            // A ratio with an unknown name falls back to the landscape presets; Width and Height
            // are left unset here, so only the name is available to decide.
            var unknown = _export.LoadExportConfig(new AspectRatioModel { Name = "5:2" });
            Assert.Equal(1920, unknown.First(p => p.Name == "MP4").Items.Last().Width);
            Assert.Equal(new[] { 128, 192, 320 }, unknown.First(p => p.Name == "MP3").Items.Select(i => i.AudioBitrate));

            // Only MP4 offers video encoders; the audio-only MP3 gets an empty list rather than
            // null.
            Assert.Equal(new[] { "libx264", "libx265" }, _export.GetPlatformVideoDecoder(new ExportConfigPlatformType { Name = "MP4" }).Select(d => d.Codec));
            Assert.Empty(_export.GetPlatformVideoDecoder(new ExportConfigPlatformType { Name = "MP3" }));
            Assert.Equal(25, _export.GetDefauleFrameRate());
        }

        [Fact]
        public void CalcExportSize_grows_with_the_duration_at_the_presets_bitrates()
        {
            TypeItem item = _export.LoadExportConfig(new AspectRatioModel()).First(p => p.Name == "MP4").Items.Last();
            // The exact value is the expectation; a doubled duration must give twice the size to
            // one decimal place, and a duration that does not parse gives 0 instead of throwing.
            double minute = _export.CalcExportSize(item, "00:01:00");
            Assert.Equal(58.14, minute);
            Assert.Equal(minute * 2, _export.CalcExportSize(item, "00:02:00"), 1);
            Assert.Equal(0, _export.CalcExportSize(item, "soon"));
        }

        [Fact]
        public void Export_reports_progress_and_time_then_completes_and_leaves_its_file()
        {
            string savePath = Path.Combine(_folder, "out", "movie.mp4");
            // The out folder is never created by the test, so the export has to make it; Wait
            // returns false after 30 seconds and fails the test rather than hanging.
            Assert.True(Export(savePath).Wait(30000));

            Assert.Equal(100, _percents.Last());
            // Percent reports must never go backwards, and each is paired with a time report that
            // parses as a TimeSpan.
            Assert.True(_percents.SequenceEqual(_percents.OrderBy(p => p)));
            Assert.Equal(_percents.Count, _times.Count);
            Assert.True(TimeSpan.TryParse(_times.Last(), out _));
            // Exactly one completion callback, carrying true, and no error callback.
            Assert.Equal(new[] { true }, _completes);
            Assert.Empty(_errors);
            Assert.True(File.Exists(savePath));
        }

        [Fact]
        public void A_cancelled_export_does_not_complete_and_leaves_no_file()
        {
            string savePath = Path.Combine(_folder, "cancelled.mp4");
            var task = Export(savePath);
            // Waits for the first progress report so the cancel lands mid-render; the IsCompleted
            // check ends the wait early if the export finishes first.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => _percents.Count > 0 || task.IsCompleted, 30000));
            _export.CancelExport();
            Assert.True(task.Wait(30000));
            // The engine has ended the render as cancelled, so it writes nothing later.
            Assert.Contains("\"Cancelled\"", _cpp.Send(EPort.CutOfRender, _cpp.BuildCommand(MovieCommand.CM_EXPORT_GET_PROGRESS, null, true), 10000));

            // A cancelled export still reports completion once, with false, its last percent stays
            // below 100 and no target file is left.
            Assert.Equal(new[] { false }, _completes);
            Assert.True(_percents.Last() < 100);
            Assert.False(File.Exists(savePath));
        }

        [Fact]
        public void An_export_the_engine_cannot_write_reports_its_error_and_no_completion()
        {
            string file = Path.Combine(_folder, "file");
            // An empty file named file makes file/movie.mp4 a path that cannot be written, since a
            // file cannot hold a child entry.
            File.WriteAllText(file, "");
            Assert.True(Export(Path.Combine(file, "movie.mp4")).Wait(30000));

            // A write failure yields exactly one error callback and a false completion.
            Assert.Single(_errors);
            Assert.Equal(new[] { false }, _completes);

            // The callback lists still hold the first run's entries, so they are cleared before
            // the second export.
            _errors.Clear();
            _completes.Clear();
            // An empty save path is rejected with an error whose text contains refused, again with
            // a false completion.
            Assert.True(Export("").Wait(30000));
            Assert.Contains("refused", _errors.Single());
            Assert.Equal(new[] { false }, _completes);
        }

        [Fact]
        public void CanTrimAudio_only_when_the_audio_runs_past_the_video()
        {
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            // The second video clip is a placeholder reaching 400; audio ending at 300 still
            // counts as running past the video, so the placeholder span is not treated as video.
            // The expected 10 equals the real clip's end of 250 divided by the 25 that
            // GetDefauleFrameRate returns.
            TrackUtil.Timeline._videos.Add(new AddClipContent { BeginTime = 0, EndTime = 250 });
            TrackUtil.Timeline._videos.Add(new AddClipContent { BeginTime = 250, EndTime = 400, PlaceholderMedia = true });
            TrackUtil.Timeline._Audios.Add(new AudioClipContent { ClipData = new AddClipContent { BeginTime = 0, EndTime = 300 } });
            Assert.True(_export.CanTrimAudio(EPort.CutMain, out int maxTime));
            Assert.Equal(10, maxTime);

            // With audio ending at 200, before the video's 250, trimming is refused, yet maxTime
            // is still set to 10.
            TrackUtil.Timeline._Audios[0].ClipData.EndTime = 200;
            Assert.False(_export.CanTrimAudio(EPort.CutMain, out maxTime));
            Assert.Equal(10, maxTime);
        }

        [Fact]
        public void StartConsumer_and_StopConsumer_are_answered_by_the_ports_engine()
        {
            // Starting the Preview consumer brings up that port's engine, and stopping it reports
            // success.
            Assert.True(_export.StartConsumer(EPort.Preview));
            Assert.True(_cpp.ExistServer(EPort.Preview));
            Assert.True(_export.StopConsumer(EPort.Preview));
        }

        [Fact]
        public void ConverImage_writes_the_materials_image_and_fails_for_a_missing_file()
        {
            string source = Path.Combine(_folder, "clip.mp4");
            File.WriteAllText(source, "");
            // An empty text file is enough for a material with an ID to get a .png image; a source
            // path that does not exist gives an empty string rather than an exception.
            string image = _export.ConverImage(new MaterialModel { ID = Guid.NewGuid().ToString("N"), SourceFileAddress = source });
            Assert.True(File.Exists(image));
            Assert.Equal(".png", Path.GetExtension(image));

            Assert.Equal(string.Empty, _export.ConverImage(new MaterialModel { SourceFileAddress = Path.Combine(_folder, "gone.mp4") }));
        }

        [Fact]
        public void CanTrimAudio_on_the_professional_port_judges_the_professional_timeline()
        {
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            // Only the professional timeline holds clips: a media track ending at 250 and an audio
            // track ending at 300.
            ProjectService.ProfessionalTrack.Logic.Track.TrackLogic.Timeline = new ProTimeline { Tracks = {
                new ProTrack { ID = "Track1", Type = ProTrackType.Media, Clips = { new AddClipContent { BeginTime = 0, EndTime = 250 } } },
                new ProTrack { ID = "Track2", Type = ProTrackType.Audio, Clips = { new AddClipContent { BeginTime = 0, EndTime = 300 } } } } };
            // The professional port judges ProTimeline and finds audio past the media, while
            // CutMain judges the empty simple timeline and refuses.
            Assert.True(_export.CanTrimAudio(EPort.ProfessionalBatchProcessor, out int maxTime));
            Assert.Equal(10, maxTime);
            Assert.False(_export.CanTrimAudio(EPort.CutMain, out _));
        }
    }
}

/*
 * Exercises PreviewManager on the GetPlayerMainPreview port: playing, pausing, seeking and frame
 * stepping, total-frame updates, volume, screenshots, event dispatch, project files and the
 * PreviewMergeController routes. Each test registers a new CPPContainer in a new Host before the
 * player is built, and opens a movie with sizes 640x360 and 1920x1080. Clip replaces the simple
 * timeline with one clip and sends the engine the command MediaLogic produced; UpdateTotalFrame
 * then makes the player pick up the new length. The ui handlers turn every status, progress and
 * done event into a string in _events, which the tests filter by prefix.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json.Linq;
using SelneTro.Bridge;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Preview;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.PreviewService;
using SelneTro.PreviewService.Models;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>The preview players beneath Application: PreviewManager against the engine stand-in.</summary>
    [Collection("Host")]
    public class PreviewTests : IDisposable
    {
        /// <summary>
        /// The player and the raw engine queries use this port; only the second players in the
        /// project tests use EPort.Preview.
        /// </summary>
        private const EPort Port = EPort.GetPlayerMainPreview;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));
        private readonly CPPContainer _cpp;
        private readonly PreviewManager _player;
        private readonly List<string> _events = new List<string>();

        public PreviewTests()
        {
            Directory.CreateDirectory(_folder);
            _cpp = new CPPContainer(new Log4NetImpl(_folder), _folder, null, AppDomain.CurrentDomain.BaseDirectory, _folder);
            // The container goes into the Host before PreviewManager is created, since the player
            // is given only a port and a flag.
            Host.CreateBuilder(services => services.AddSingleton<IPCContainer>(_cpp));
            _player = new PreviewManager(Port, false);
            // The progress note drops its trailing space when Tag is null or empty, so an untagged
            // event reads as frame 20/100.
            _player.AddPreviewEvent("ui", s => Note("status " + s), p => Note($"frame {p.CurrentFrame}/{p.TotalFrame} {p.Tag}".TrimEnd()), () => Note("done"));
            Assert.True(_player.OpenMovie(1, new Size(640, 360), new Size(1920, 1080), "atsc_450p_25"));
        }

        public void Dispose()
        {
            _player.Dispose();
            _cpp.StopAll();
        }

        private void Note(string e)
        {
            // Handlers can add while the test reads the list, so adds and reads share this lock.
            lock (_events)
                _events.Add(e);
        }

        private List<string> Events(string prefix)
        {
            lock (_events)
                return _events.FindAll(e => e.StartsWith(prefix));
        }

        /// <summary>
        /// Sends one raw command that needs a result and parses the engine's JSON reply, letting a
        /// test read engine state directly.
        /// </summary>
        private JObject Engine(string command)
        {
            var batch = new CommandModel();
            batch.Commands.Add(new CommandItem { Command = command, NeedResult = true });
            return JObject.Parse(_cpp.Send(Port, batch, 10000));
        }

        /// <summary>A timeline of one clip of the given length, sent to the engine as the simple track's MediaLogic makes it.</summary>
        private AddClipContent Clip(int length)
        {
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            // FpsLength sets the clip's length in frames; Item2 is the engine command and Item1
            // the clip, returned for later trims.
            var added = new MediaLogic().AddByMaterial(new AddMediaEntity { Material = new MaterialModel { FileName = "clip.mp4", FpsLength = length }, Speed = 1 });
            _cpp.Send(Port, added.Item2, 10000);
            return added.Item1;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Fails after 60 seconds rather than hanging.
            Assert.True(SpinWait.SpinUntil(condition, 60000));
        }

        [Fact]
        public void Open_play_pause_play_stop_change_the_status_in_order()
        {
            Clip(1000);
            // Reads the new clip's length from the engine; the player is still stopped.
            _player.UpdateTotalFrame(-1);
            Assert.Equal(PlayStatus.Stop, _player.Status);

            _player.Play();
            Assert.Equal(PlayStatus.Playing, _player.Status);
            WaitFor(() => _player.GetCurrentFrame() > 0);
            // After pausing, the engine's own frame must not move during the next 200
            // milliseconds.
            Assert.True(_player.Pause(true, null));
            int paused = _player.GetCurrentFrame();
            Thread.Sleep(200);
            Assert.Equal(paused, _player.GetCppCurrentFrame());

            _player.Play();
            // Stopping resets both the player's and the engine's frame to 0.
            Assert.True(_player.Stop(null));
            Assert.Equal(0, _player.GetCppCurrentFrame());
            Assert.Equal(0, _player.GetCurrentFrame());
            // Four actions give five status events: one Stop precedes the first Play and the pause
            // is reported as Stop, while Status itself read Playing.
            Assert.Equal(new[] { PlayStatus.Stop, PlayStatus.Play, PlayStatus.Stop, PlayStatus.Play, PlayStatus.Stop }.Select(s => "status " + s), Events("status"));
        }

        [Fact]
        public void Material_preview_plays_to_its_end_and_stops()
        {
            // A material preview plays on its own; the 0.2 second duration gives 5 frames.
            _player.PreviewMaterial(new MaterialModel { FileName = "clip.mp4", Duration = TimeSpan.FromSeconds(0.2) });
            Assert.Equal(5, _player.GetTotalFrame());
            // Three status events mean it started and then stopped by itself on its last frame.
            WaitFor(() => Events("status").Count == 3);
            Assert.Equal(5, _player.GetCurrentFrame());
            Assert.Equal(new[] { "status Stop", "status Play", "status Stop" }, Events("status"));
        }

        [Fact]
        public void Seek_next_and_previous_frame_stay_within_0_and_total()
        {
            Clip(100);
            _player.UpdateTotalFrame(-1);
            // PrePlay moves the player to frame 30.
            Assert.True(_player.PrePlay(640, 360, 30, false));
            Assert.Equal(30, _player.GetCurrentFrame());

            int finished = 0;
            // From 10, NextFrame reaches 11 in the engine and UpFrame returns to 10; each step
            // calls its completion once, hence 2.
            _player.Seek(null, 10, false);
            Assert.True(_player.NextFrame(() => finished++));
            Assert.Equal(11, _player.GetCppCurrentFrame());
            Assert.True(_player.UpFrame(() => finished++));
            Assert.Equal(10, _player.GetCurrentFrame());
            Assert.Equal(2, finished);

            // Seeking to -5 and stepping back stays at 0; seeking to 1000 and stepping forward
            // stops at 100, the clip's length, so frames run from 0 to the total inclusive.
            _player.Seek(null, -5, false);
            _player.UpFrame(null);
            Assert.Equal(0, _player.GetCppCurrentFrame());
            _player.Seek(null, 1000, false);
            _player.NextFrame(null);
            Assert.Equal(100, _player.GetCurrentFrame());
            Assert.Equal(100, _player.GetCppCurrentFrame());
        }

        [Fact]
        public void UpdateTotalFrame_takes_the_engine_length_which_clamps_later_seeks()
        {
            AddClipContent clip = Clip(100);
            _player.Seek(null, 50, false);
            // Before UpdateTotalFrame picks up the clip, the seek to 50 leaves the player at 0.
            Assert.Equal(0, _player.GetCurrentFrame());

            // The tag is passed on to the progress handlers, producing frame 0/100 refresh.
            _player.UpdateTotalFrame(-1, "refresh");
            Assert.Equal(100, _player.GetTotalFrame());
            Assert.Contains("frame 0/100 refresh", Events("frame"));
            _player.Seek(null, 500, false);
            Assert.Equal(100, _player.GetCurrentFrame());

            // Trimming by -60 leaves a 40-frame clip, as the later seek to 90 landing on 40 shows.
            _cpp.Send(Port, new MediaLogic().TrimClip(clip, 0, -60, out _, out _), 10000);
            // Passing 30 leaves the engine at frame 30 while the total becomes 40.
            _player.UpdateTotalFrame(30);
            Assert.Equal(30, _player.GetCppCurrentFrame());
            _player.Seek(null, 90, false);
            Assert.Equal(40, _player.GetCurrentFrame());
        }

        [Fact]
        public void Volume_is_kept_by_the_engine_and_out_of_range_is_refused()
        {
            // The volume is set before any clip is loaded and must survive a play and a stop.
            Assert.True(_player.SetVolume(40));
            Clip(100);
            _player.Play();
            _player.Stop(null);
            // 150 is refused and leaves the engine's volume at 40.
            Assert.False(_player.SetVolume(150));
            Assert.Equal(40, (int)Engine("PlayerGetState")["Volume"]);
        }

        [Fact]
        public void Screenshots_are_written_where_asked()
        {
            string shot = Path.Combine(_folder, "shots", "frame.png");
            string view = Path.Combine(_folder, "shots", "view.jpg");
            // The shots folder does not exist yet, so these calls must create it.
            Assert.True(_player.Screenshot(new ScreenshotInfo { FilePath = shot, Width = 1280, Height = 720 }));
            Assert.True(_player.TakePlayerViewImage(new ScreenshotInfo { FilePath = view }));
            Assert.True(File.Exists(shot) && File.Exists(view));
            // An empty path or a null info is refused with false.
            Assert.False(_player.Screenshot(new ScreenshotInfo { FilePath = "" }));
            Assert.False(_player.TakePlayerViewImage(null));
        }

        [Fact]
        public void Events_reach_registered_handlers_but_not_the_seeking_source_nor_removed_ones()
        {
            var slider = new ConcurrentQueue<int>();
            // The slider registers only a progress handler; null status and done handlers are
            // accepted.
            _player.AddPreviewEvent("slider", null, p => slider.Enqueue(p.CurrentFrame), null);
            Clip(100);
            _player.UpdateTotalFrame(-1);
            // The seek names slider as its source, so the ui handler sees frame 20 but the
            // slider's own handler does not, and the done handler still fires.
            _player.Seek("slider", 20, false);
            Assert.Contains("frame 20/100", Events("frame"));
            Assert.DoesNotContain(20, slider);
            Assert.Contains("done", Events(""));

            // With ui removed nothing more is recorded in _events, while the slider now receives
            // the seek to 30 because that seek names no source.
            _player.RemovePreviewEvent("ui");
            int before = Events("").Count;
            _player.Seek(null, 30, false);
            _player.Play();
            _player.Stop(null);
            Assert.Equal(before, Events("").Count);
            Assert.Contains(30, slider);
        }

        [Fact]
        public void Saved_project_loads_into_another_player_and_clear_empties_it()
        {
            string file = Path.Combine(_folder, "preview.cpp");
            Clip(75);
            // The project is saved from the main player and loaded into a second player on the
            // Preview port, which reports the saved 75 frames.
            Assert.True(_player.SaveProject(file));

            var other = new PreviewManager(EPort.Preview, false);
            Assert.True(other.LoadProject(file));
            Assert.Equal(75, other.GetTotalFrame());
            // Clearing empties the second player's project down to 0 frames.
            Assert.True(other.ClearProject(true, 9, "", "", true));
            Assert.Equal(0, other.GetTotalFrame());

            // A file that is not a saved project, or a path with no file, fails to load.
            File.WriteAllText(file, "<project/>");
            Assert.False(other.LoadProject(file));
            Assert.False(other.LoadProject(Path.Combine(_folder, "missing.cpp")));
        }

        [Fact]
        public void OpenMovie_and_Seek_with_an_unknown_player_answer_Code_0_with_its_message()
        {
            // An unknown player ID gives Code 0 and a message naming the ID, for both OpenMovie
            // and Seek.
            var routes = new PreviewMergeController();
            foreach (var call in new (string, object)[] { ("OpenMovie", new PreviewOpenMovieRequestEntity { PlayerId = "Nope" }), ("Seek", new PreviewSeekRequestEntity { PlayerId = "Nope", Frame = 3 }) })
            {
                var res = EditStatusRecentTests.Route(routes, call.Item1, call.Item2);
                Assert.Equal(0, res.Code);
                Assert.Equal("PlayerId:Nope Error.", res.Msg);
            }
        }

        [Fact]
        public void The_main_player_routes_call_back_after_a_seek_and_save_a_project_to_a_new_file()
        {
            var routes = new PreviewMergeController();
            var main = ProjectTests.Made<PreviewController>(("_previewManager", _player));
            // The merge controller's main preview field and its dictionary entry main both point
            // at a controller around this test's player, so the routes drive _player.
            typeof(PreviewMergeController).GetField("_playerMainPreviewController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(routes, main);
            ((Dictionary<string, PreviewController>)typeof(PreviewMergeController).GetField("_dicPreviewController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(routes))["main"] = main;
            Clip(75);
            _player.UpdateTotalFrame(-1);
            bool seeked = false;
            string file = Path.Combine(_folder, "new.cpp");
            // SeekMainPreview answers Code 1, moves the player to 30 and calls Complete.
            Assert.Equal(1, EditStatusRecentTests.Route(routes, "SeekMainPreview", new PreviewSeekRequestEntity { Frame = 30, Complete = () => seeked = true }).Code);
            // SaveProject finds the player by its ID, main, and writes a file that a new player
            // can load.
            Assert.Equal(1, EditStatusRecentTests.Route(routes, "SaveProject", new SaveCppProjectEntity { PlayerId = "main", FileName = file }).Code);
            Assert.True(seeked);
            Assert.Equal(30, _player.GetCurrentFrame());
            Assert.True(new PreviewManager(EPort.Preview, false).LoadProject(file));
        }
    }
}

/*
 * Tests, below Application, of the edit view's data and background, the frame the engine writes
 * for a position, the module status events, the template check and the recent-projects list.
 * Without builds a controller with no constructor run and sets only the private fields it is
 * given, and Route calls a controller's private request handler with a RequestEntity. The
 * background test puts one cropped or flipped clip on a fresh TrackUtil timeline and lets a
 * delegate draw the frame, so the expected engine positions and pixels can be worked out by hand.
 * Each test gets its own temporary folder, and Dispose stops the registered container's processes
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using SelneTro.Bridge;
using SelneTro.Bridge.FlowController.SimpleTrack;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Bridge.SingleFlow.Edit;
using SelneTro.Bridge.SingleFlow.ModulesStatus;
using SelneTro.Bridge.SingleFlow.ProjectManage;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Models.PropertyEffects;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// Beneath Application: the edit view's data and background (EditController, ImageFilter), the frame asked of
    /// the engine (ThumbImageController), the module status events, the template check and the recent projects.
    /// Controllers whose constructor fetches services from Application are made without it and given the services.
    /// </summary>
    [Collection("Host")]
    public class EditStatusRecentTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder per test instance (xUnit makes one instance per test), so files
        /// such as first.mmm never clash between tests or runs.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "selnetro-tests", Guid.NewGuid().ToString("N"));

        public EditStatusRecentTests()
        {
            Directory.CreateDirectory(_folder);
            // The controller is made and dropped; only its constructor's effects are wanted before
            // each test.
            new DataServiceController();
        }

        /// <summary>
        /// Runs after every test, so engine processes started through the registered container do
        /// not outlive it.
        /// </summary>
        public void Dispose() => Host.Current.GetService<IPCContainer>().StopAll();

        /// <summary>
        /// GetUninitializedObject gives an instance with no constructor run and every field at its
        /// default; each (name, value) pair then sets a private instance field, and a misspelt name
        /// makes GetField return null and SetValue throw NullReferenceException.
        /// </summary>
        internal static T Without<T>(params (string, object)[] fields)
        {
            var controller = (T)FormatterServices.GetUninitializedObject(typeof(T));
            foreach (var field in fields)
                typeof(T).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, field.Item2);
            return controller;
        }

        /// <summary>
        /// Finds the private instance method of that name taking exactly one RequestEntity, calls
        /// it with Data set and casts its result; a missing method gives null from GetMethod, and
        /// an exception inside the handler comes out wrapped in TargetInvocationException.
        /// </summary>
        internal static ResponseEntity Route(object controller, string name, object data) =>
            (ResponseEntity)controller.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(RequestEntity) }, null)
                .Invoke(controller, new object[] { new RequestEntity { Data = data } });

        /// <summary>
        /// The least ITimeLineItem: always Video, carrying whatever clip the test puts in
        /// ContentData.
        /// </summary>
        private class Item : ITimeLineItem
        {
            public TimeLineItemType TimeLineItemType => TimeLineItemType.Video;
            public object ContentData { get; set; }
        }

        [Fact]
        public void GetImageByPosition_has_the_engine_write_the_frame_and_refuses_a_missing_source()
        {
            // Only the logger and the container are set; every other field of the controller stays
            // at its default.
            var thumbs = Without<ThumbImageController>(("_Logger", Host.Current.GetService<ILog>()), ("_IPCContainer", Host.Current.GetService<IPCContainer>()));
            string video = Path.Combine(_folder, "clip.mp4"), frame = Path.Combine(_folder, "frame.png");
            // An empty file is enough for the source to exist; the test expects the engine to
            // write frame.png for position 12 and report it in the returned text.
            File.WriteAllText(video, "");
            var entity = new EditBackgroundEntity { Position = 12, ImageOutPath = frame, Width = 320, Height = 180, MaterialModel = new MaterialModel { Category = MediaType.Videos, PreviewPath = video } };

            Assert.Equal($"Position:12 FileName:{video} return:True", thumbs.GetBackgroundImage(entity));
            using (var image = new Bitmap(frame))
                Assert.True(image.Width > 0);
            // A source path with no file behind it must give an empty string.
            entity.MaterialModel.PreviewPath = Path.Combine(_folder, "gone.mp4");
            Assert.Equal(string.Empty, thumbs.GetBackgroundImage(entity));
        }

        [Fact]
        public void Edit_data_and_the_cropped_background_of_the_clip_under_the_playhead_reach_the_registered_view()
        {
            // The frame: left half red, right half blue.
            var asked = new List<int>();
            // The delegate does the engine's part: it records each position asked for, writes the
            // frame to ImageOutPath and answers with a text containing return:True.
            var edit = new EditController(e =>
            {
                asked.Add(e.Position);
                using (var image = new Bitmap(100, 40, PixelFormat.Format24bppRgb))
                {
                    using (var g = Graphics.FromImage(image))
                    {
                        g.Clear(Color.Red);
                        g.FillRectangle(Brushes.Blue, 50, 0, 50, 40);
                    }
                    image.Save(e.ImageOutPath, ImageFormat.Png);
                }
                return "return:True";
            });
            IList<ITimeLineItem> shown = null;
            var backgrounds = new List<string>();
            // GetRevertFunc reads reverse on each call, so setting it later turns the clip to
            // reversed without registering again; every clip gets speed 2.
            bool reverse = false;
            edit.RegisterUpdateEditEvent(new EditRegisterRequestEntity
            {
                UpdateEditAction = (items, selection) => shown = items,
                UpdateEditBackgroundAction = backgrounds.Add,
                GetSpeedValueFunc = id => 2,
                GetRevertFunc = id => reverse
            });
            // The clip covers timeline frames 100 to 199 and starts at source frame 50 of a
            // 1000-frame source; its crop keeps x from 0.5 to 1 and y from 0 to 0.5 of the frame.
            var clip = new AddClipContent { ID = "c1", BeginTime = 100, EndTime = 199, SourceStart = 50, RawModel = new MaterialModel { FpsLength = 1000 },
                EffectIds = new List<AddFilterContent> { new AddFilterContent { FilterType = FilterType.Crop.ToString(), Property = { ["Left"] = "0.5", ["Top"] = "0", ["Right"] = "1", ["Bottom"] = "0.5" } } } };
            // A new timeline holding only this clip, so the playhead can land on nothing else;
            // Timeline is static, so it is shared by every test that uses it.
            TrackUtil.Timeline = TrackUtil.NewTimeline();
            TrackUtil.Timeline._videos.Add(clip);

            var items = new List<ITimeLineItem> { new Item { ContentData = clip } };
            edit.UpdatePreviewEditData(new EditRequestEntity { EditElementList = items, SelectionElementList = items });
            // Same, not Equal: the very list passed in reaches the view.
            Assert.Same(items, shown);

            // Waits up to 60 seconds for the callback UpdateBackground is given, so asked and
            // backgrounds are read only once the background is done.
            void Background(int position)
            {
                using (var done = new ManualResetEventSlim())
                {
                    edit.UpdateBackground(position, done.Set);
                    Assert.True(done.Wait(60000));
                }
            }
            Background(110);
            // Worked example: playhead 110 is 10 frames into the clip; at speed 2 that is 20
            // source frames, and adding SourceStart 50 gives 70.
            Assert.Equal(50 + 10 * 2, asked.Last());
            using (var image = new Bitmap(backgrounds.Last()))
            {
                // The 100x40 frame cropped to its upper right quarter is 50x20 and begins with the
                // blue half, so pixel (0,0) is blue.
                Assert.Equal(new Size(50, 20), image.Size);
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(0, 0).ToArgb());
            }

            reverse = true;
            clip.EffectIds.Clear();
            clip.AttributeInfo = new EffectAttributeModel { FlipH = true };
            Background(110);
            // Reversed, the same 70 is counted back from the end of the 1000-frame source: 1000 -
            // 1 - 70 = 929.
            Assert.Equal(1000 - 1 - 70, asked.Last());
            using (var image = new Bitmap(backgrounds.Last()))
                Assert.Equal((100, Color.Blue.ToArgb()), (image.Width, image.GetPixel(0, 0).ToArgb()));

            // Frame 200 is past EndTime 199, so no clip is under the playhead: the delegate is not
            // called again (the count stays 2) and the view gets null.
            Background(200);
            Assert.Equal(2, asked.Count);
            Assert.Null(backgrounds.Last());
        }

        [Fact]
        public void Status_events_reach_the_module_registered_last_and_stop_after_removal()
        {
            var routes = new ModulesStatusMergeController();
            var first = new List<ModulesStatus>();
            var events = new List<ModulesStatus>();
            // Two handlers for the same module "preview": the test expects the second to replace
            // the first.
            Route(routes, "AddStatusEvent", new AddStatusEventEntity { Modules = "preview", ModulesEvent = e => first.Add(e.Status) });
            Route(routes, "AddStatusEvent", new AddStatusEventEntity { Modules = "preview", ModulesEvent = e => events.Add(e.Status) });

            // Code 1 is what the test expects from the handled request, and only the later handler
            // sees ShowPreviewPlayer.
            Assert.Equal(1, Route(routes, "ShowPreviewPlayer", null).Code);
            Assert.Equal(ModulesStatus.ShowPreviewPlayer, Assert.Single(events));
            Assert.Empty(first);

            // Removing "preview" silences it, removing a module never added is expected not to
            // throw, and the direct call after that adds no event.
            Route(routes, "RemoveStatusEvent", new RemoveStatusEventEntity { Modules = "preview" });
            Route(routes, "RemoveStatusEvent", new RemoveStatusEventEntity { Modules = "never added" });
            routes.ShowPreviewPlayer();
            Assert.Single(events);
        }

        [Fact]
        public void The_edit_preview_is_announced_only_once_the_player_has_a_status()
        {
            var events = new List<ModulesStatus>();
            var status = new PreviewStatusController(e => events.Add(e.Status));
            // With PlayStatus.None no event is sent; once the player reports Stop, ShowPreviewEdit
            // is sent exactly once.
            status.ShowPreviewEdit(() => PlayStatus.None);
            Assert.Empty(events);
            status.ShowPreviewEdit(() => PlayStatus.Stop);
            Assert.Equal(ModulesStatus.ShowPreviewEdit, Assert.Single(events));
        }

        [Fact]
        public void CheckTemplateProject_is_true_for_a_tpl_file_in_any_case_only()
        {
            var projects = Without<ProjectManageController>();
            // Upper and lower case both count, while "tpl" as a whole file name with no extension
            // does not, so only the extension after the dot is matched.
            Assert.True(projects.CheckTemplateProject(Path.Combine(_folder, "wedding.TPL")));
            Assert.True(projects.CheckTemplateProject(Path.Combine(_folder, "wedding.tpl")));
            Assert.False(projects.CheckTemplateProject(Path.Combine(_folder, "wedding.mmm")));
            Assert.False(projects.CheckTemplateProject(Path.Combine(_folder, "tpl")));
        }

        [Fact]
        public void The_recent_list_after_two_saves_is_newest_first_and_leaves_out_a_deleted_project_file()
        {
            IProjectManager manager = Host.Current.GetService<IProjectManager>();
            string first = Path.Combine(_folder, "first.mmm"), second = Path.Combine(_folder, "second.mmm");
            // first is saved before second, and the list is expected newest first.
            foreach (string path in new[] { first, second })
            {
                var project = new ProjectManagementModel(new AspectRatioModel());
                project._OperationLogs.Add(new OperationLog());
                manager.CreateProject(project);
                project.SavePath = path;
                Assert.True(manager.SaveProject(path, EPort.MainServerPort));
            }

            // Only paths inside this test's folder are kept, so entries left by other tests or
            // runs cannot change the order checked.
            List<RecentProjectModel> Mine() => Host.Current.GetService<IRecentProject>().GetTopN(12).Where(p => p.ProjectPath.StartsWith(_folder)).ToList();
            Assert.Equal(new[] { second, first }, Mine().Select(p => p.ProjectPath));
            // The name is the file name without its .mmm extension.
            Assert.Equal("second", Mine()[0].Name);

            // Deleting first's file drops it from the list; the entry left still points at an
            // existing file, so VerifyCanUse is expected to set CanUse true.
            File.Delete(first);
            RecentProjectModel left = Mine().Single();
            Assert.Equal(second, left.ProjectPath);
            left.VerifyCanUse();
            Assert.True(left.CanUse);
        }
    }
}

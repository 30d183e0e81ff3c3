/*
 * Covers template mode over the fixture's Preview port: the constructor builds a 9:16 project
 * holding two media clips and a text clip, then saves it as a template in the test folder. Tests
 * reopen that file through TemplateController and read its segments. They push the commands that
 * Replace, Trim and ResetText return onto _history to undo and redo them, and they check the
 * events collected through Notify. Shown renders every segment as name:begin+duration@in, so one
 * string assertion covers order, timing and in-points.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SelneTro.Bll.UndoRedo;
using SelneTro.Bridge.FlowController.ProfessionalTrack;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.CopyAndPaste;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.RatioModel;
using SelneTro.OperationFlow.ProfessionalTrack;
using SelneTro.OperationFlow.ProfessionalTrack.Template;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using Xunit;

namespace SelneTro.Tests
{
    /// <summary>
    /// Template mode (PTProject.*Template*) beneath Application: the TemplateController the controller joins, over the registered
    /// TemplateRepository and the catalogue, its commands run on the template history (a URControl on the Preview engine stand-in).
    /// </summary>
    [Collection("Host")]
    public class TemplateTests : ProfessionalTestBase
    {
        private readonly TemplateController _templates;
        private readonly string _file;

        public TemplateTests() : base(EPort.Preview)
        {
            // The controller reports through the base fixture's Notify, which fills _events.
            _templates = new TemplateController(Notify);
            NewProject(new AspectRatioModel { Width = 9, Height = 16 });
            var clips = new ClipLogic();
            clips.AddTrack(ProTrackType.Media);
            // The clips are laid end to end: intro covers 0–100 and middle 100–150, as Shown later
            // reports.
            clips.Add(new[] { Material("intro", 100), Material("middle", 50) }, null, 0);
            // The text clip starts at frame 10. Once saved and reopened, its segment reports a
            // duration of 125.
            clips.Add(new[] { new MaterialModel { ID = "title", DisplayName = "Title", _Type = MaterialType.Text } }, null, 10);
            _file = Path.Combine(_folder, "wedding.tpl");
            // Every test reopens this file, so saving must succeed here.
            Assert.True(_templates.SaveAsTemplate(_file));
        }

        /// <summary>
        /// Single throws when no segment, or more than one, has the name.
        /// </summary>
        private TemplateSegment Segment(string name) => _templates.LoadTemplateMediaTextSegments().Single(s => s.Name == name);

        /// <summary>
        /// For example "middle:100+50@0" means the segment begins at 100, lasts 50 and starts its
        /// media at 0.
        /// </summary>
        private string Shown() => string.Join(" ", _templates.LoadTemplateMediaTextSegments().Select(s => $"{s.Name}:{s.BeginTime}+{s.Duration}@{s.In}"));

        [Fact]
        public void A_project_saved_as_a_template_opens_again_with_its_media_and_text_segments()
        {
            // Saving does not open the template, so nothing is listed until OpenTemplate.
            Assert.Empty(_templates.LoadTemplateMediaTextSegments());
            Assert.True(_templates.OpenTemplate(_file));
            Assert.Equal("intro:0+100@0 Title:10+125@0 middle:100+50@0", Shown());
            Assert.True(Segment("Title").IsText);
            Assert.Equal("Track1", Segment("middle").TrackId);
            // Opening raises exactly one AspectRatioChanged event, carrying the saved width of 9,
            // and the last seek event carries SeekTime -1.
            Assert.Equal(9, ((AspectRatioModel)_events.Single(e => e.EventType == ProfessionalTrackEventType.AspectRatioChanged).EventData).Width);
            Assert.Equal(-1, ((PreviewSeekEntity)_events.Last(e => e.EventType == ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent).EventData).SeekTime);
        }

        [Fact]
        public void In_template_mode_the_template_player_takes_the_seeks_and_the_template_view_every_other_event()
        {
            var told = new List<ProfessionalTrackEventType>();
            // The merge controller is built with its _templateTrackEvent replaced by a recorder of
            // event types.
            var routes = EditStatusRecentTests.Without<ProjectMergeController>(("_templateTrackEvent", (Func<ProfessionalTrackEventEntity, Task>)(e => { told.Add(e.EventType); return Task.CompletedTask; })));
            // Binds a private instance method of ProjectMergeController by name. The method must
            // take a ProfessionalTrackEventEntity and return Task.
            Func<ProfessionalTrackEventEntity, Task> Handler(string name) =>
                (Func<ProfessionalTrackEventEntity, Task>)typeof(ProjectMergeController).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).CreateDelegate(typeof(Func<ProfessionalTrackEventEntity, Task>), routes);
            typeof(ProjectMergeController).GetField("_currentTrackEvent", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(routes, Handler("OnTemplateEvent")); // as EnterTemplateModel sets it
            foreach (var type in new[] { ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent, ProfessionalTrackEventType.UpdateSeekFrameEvent, ProfessionalTrackEventType.AspectRatioChanged })
                Handler("NotifyTrackEvent")(new ProfessionalTrackEventEntity { EventType = type }).Wait();
            // A screenshot request routed with 5 answers code 1.
            Assert.Equal(1, EditStatusRecentTests.Route(routes, "TakePlayViewScreenshot", 5).Code);
            // Only the ratio change and the screenshot request reach the template view; the two
            // seek events never do.
            Assert.Equal(new[] { ProfessionalTrackEventType.AspectRatioChanged, ProfessionalTrackEventType.TakePlayerVeiwScreenshotProfessional }, told.ToArray());
        }

        [Fact]
        public void A_segment_takes_new_media_and_a_new_trim_within_its_length_and_both_are_undone()
        {
            _templates.OpenTemplate(_file);
            string id = Segment("middle").ClipId;
            // The new media keeps the segment's begin of 100 and length of 50 and starts at
            // in-point 20.
            _history.Push(_templates.ReplaceTemplateMedia(id, Material("beach", 80), 20, 5));
            Assert.Equal("intro:0+100@0 Title:10+125@0 beach:100+50@20", Shown());
            // Trimming to in 30 with length 50 uses frames 30–80 of the 80-frame material, the
            // whole remaining tail.
            _history.Push(_templates.TrimTemplateMedia(id, "Track1", 30, 50));
            Assert.Equal("beach:100+50@30", Shown().Split(' ').Last());
            Assert.Equal(ProfessionalTrackEventType.UpdateTotalAndSeekFrameEvent, _events.Last().EventType);
            // Template edits leave the project manager's Changed flag unset.
            Assert.False(Host.Current.GetService<IProjectManager>().Changed);

            _history.Undo();
            _history.Undo();
            Assert.Equal("intro:0+100@0 Title:10+125@0 middle:100+50@0", Shown());
            // Redo reapplies only the replacement, so the in-point returns to 20 rather than 30.
            _history.Redo();
            Assert.Equal("beach:100+50@20", Shown().Split(' ').Last());
        }

        [Fact]
        public void Media_that_cannot_fill_a_segment_and_trims_off_its_length_or_material_are_refused()
        {
            // With no template open every replacement is refused.
            Assert.Null(_templates.ReplaceTemplateMedia("any", Material("beach", 80), 0, 0));
            _templates.OpenTemplate(_file);
            string id = Segment("middle").ClipId;
            // Sixty frames of material with 5 and 6 is refused while 5 and 5 is accepted. Music
            // and text segments are refused, and a picture is accepted even at 900.
            Assert.Null(_templates.ReplaceTemplateMedia(id, Material("short", 60), 5, 6));
            Assert.Null(_templates.ReplaceTemplateMedia(id, Material("beach", 80), -1, 0));
            Assert.Null(_templates.ReplaceTemplateMedia(id, new MaterialModel { ID = "song", _Type = MaterialType.Music, FpsLength = 500 }, 0, 0));
            Assert.Null(_templates.ReplaceTemplateMedia(Segment("Title").ClipId, Material("beach", 80), 0, 0));
            Assert.NotNull(_templates.ReplaceTemplateMedia(id, Material("short", 60), 5, 5));
            Assert.NotNull(_templates.ReplaceTemplateMedia(id, new MaterialModel { ID = "photo", _Type = MaterialType.Pictures }, 900, 900));

            // The trim length must equal the segment's 50 and the track must match. Starts of 1
            // and 31 fail on the length of the material in place.
            Assert.Null(_templates.TrimTemplateMedia(id, "Track1", 1, 50));
            Assert.Null(_templates.TrimTemplateMedia(id, "Track1", 1, 49));
            Assert.Null(_templates.TrimTemplateMedia(id, "Track2", 0, 50));
            _history.Push(_templates.ReplaceTemplateMedia(id, Material("beach", 80), 0, 0));
            Assert.NotNull(_templates.TrimTemplateMedia(id, "Track1", 30, 50));
            // With the 80-frame material, 30 + 50 = 80 fits and 31 + 50 = 81 does not.
            Assert.Null(_templates.TrimTemplateMedia(id, "Track1", 31, 50));
        }

        [Fact]
        public void Entering_template_mode_again_starts_a_new_history_and_steps_of_a_closed_template_change_nothing()
        {
            // ProjectMergeController.EnterTemplateModel / ExitTemplateModel on the template history.
            _templates.EnterTemplateModel();
            // Disposing after each entry makes the steps that follow belong to the new history
            // only.
            _history.Dispose();
            _templates.OpenTemplate(_file);
            _history.Push(_templates.ReplaceTemplateMedia(Segment("middle").ClipId, Material("beach", 80), 0, 0));
            _templates.ExitTemplateModel();
            // Leaving template mode closes the template, so no segments remain.
            Assert.Empty(_templates.LoadTemplateMediaTextSegments());
            _templates.EnterTemplateModel();
            _history.Dispose();

            _templates.OpenTemplate(_file);
            _history.Push(_templates.ReplaceTemplateMedia(Segment("middle").ClipId, Material("beach", 80), 0, 0));
            // Reopening the same file while a step is on the history closes the template that step
            // was made on.
            Assert.True(_templates.OpenTemplate(_file));
            int told = _events.Count;
            _history.Undo();
            _history.Redo();
            Assert.Equal("middle:100+50@0", Shown().Split(' ').Last());
            // Undo and redo of that step change neither the segments nor the event count.
            Assert.Equal(told, _events.Count);
        }

        [Fact]
        public void A_file_that_is_missing_unreadable_or_not_a_template_is_refused_and_leaves_none_open()
        {
            string garbage = Path.Combine(_folder, "broken.tpl"), project = Path.Combine(_folder, "project.tpl");
            File.WriteAllText(garbage, "{ not json");
            // A real project file saved under another port, which must not pass for a template.
            Host.Current.GetService<IProjectManager>().SaveProject(project, EPort.ProfessionalBatchProcessor);
            // A valid template is open first, so each refusal also has to close it.
            Assert.True(_templates.OpenTemplate(_file));
            Assert.False(_templates.OpenTemplate(garbage));
            Assert.Empty(_templates.LoadTemplateMediaTextSegments());
            // A clip of the project's own track cannot be trimmed once no template is open.
            Assert.Null(_templates.TrimTemplateMedia(new TrackLogic().FindTrack("Track1").Clips[0].ID, "Track1", 10, 100));
            Assert.False(_templates.OpenTemplate(project));
            Assert.False(_templates.OpenTemplate(Path.Combine(_folder, "gone.tpl")));
            // A folder that does not exist makes saving fail and return false without throwing.
            Assert.False(_templates.SaveAsTemplate(Path.Combine(_folder, "no", "such", "folder.tpl")));
        }

        [Fact]
        public void The_template_material_panel_gets_the_catalogue_categories_and_a_category_s_items()
        {
            // Categories arrive as a TemplateMaterialChanged event whose data has the
            // RefreshCategory status.
            _templates.LoadTemplateMaterialCategory(MaterialCategoryType.Filter);
            var categories = (MaterialEventEntity)_events.Last().EventData;
            Assert.Equal(ProfessionalTrackEventType.TemplateMaterialChanged, _events.Last().EventType);
            Assert.Equal(MaterialEventType.RefreshCategory, categories.Status);
            Assert.Equal(new[] { "All", "Color", "Classic" }, categories.Categories.Select(c => c.CategoryName).Take(3));

            // A text category lists only its own items, while "All" lists the items of every text
            // category.
            _templates.LoadTemplateMaterialCategoryItems(MaterialCategoryType.Text, "Title");
            var items = (MaterialEventEntity)_events.Last().EventData;
            Assert.Equal(MaterialEventType.RefreshCategoryItems, items.Status);
            Assert.Contains("Simple Title", items.Materials.Select(m => m.DisplayName));
            Assert.DoesNotContain("Lower Third", items.Materials.Select(m => m.DisplayName));
            _templates.LoadTemplateMaterialCategoryItems(MaterialCategoryType.Text, "All");
            Assert.Contains("Lower Third", ((MaterialEventEntity)_events.Last().EventData).Materials.Select(m => m.DisplayName));
        }

        [Fact]
        public void ResetText_in_template_mode_resets_the_templates_text_and_leaves_the_projects_clip()
        {
            _templates.OpenTemplate(_file);
            // The project's clip is serialized before the edit so it can be compared afterwards.
            string id = Segment("Title").ClipId, project = JsonConvert.SerializeObject(new TrackLogic().FindClip(id));
            _history.Push(_templates.ResetText(new AddClipContent { ID = id }, new TextEditPropertiesModel { HtmlContent = "<p>Ours</p>" }));
            var shown = (ProTimeline)_events.Last(e => e.EventType == ProfessionalTrackEventType.TimelineChanged).EventData;
            // The reset text shows up in the timeline sent with the event, as the HtmlContent
            // property of the clip's only effect.
            Assert.Equal("<p>Ours</p>", shown.Tracks.SelectMany(t => t.Clips).Single(c => c.ID == id).EffectIds.Single().Property["HtmlContent"]);
            // The project's copy of the clip serializes identically, so the reset touched only the
            // template.
            Assert.Equal(project, JsonConvert.SerializeObject(new TrackLogic().FindClip(id)));
        }
    }
}

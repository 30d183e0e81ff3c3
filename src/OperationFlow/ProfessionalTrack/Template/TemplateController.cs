using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.AdvertService;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.ProfessionalTrack.Templates;
using SelneTro.Models.Model.ProjectManagementModel;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Clip;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    /// <summary>
    /// Template mode: a template file (TemplateRepository) opened on the engine's Preview player, its segments filled in anew
    /// (VideoTemplateService) by commands of the template history, and the materials of the catalogue for its panel.
    /// </summary>
    internal class TemplateController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;
        private readonly VideoTemplateService _service;

        /// <summary>The template open on the Preview player; null when none is.</summary>
        private TemplateModel _template;

        public TemplateController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
            _service = new VideoTemplateService(Host.Current?.GetService<ILog>());
        }

        /// <summary>Writes a template of the current project to the file.</summary>
        public bool SaveAsTemplate(string path)
        {
            ProjectManagementModel project = Host.Current?.GetService<IProjectManager>()?.CurrentProject;
            return project != null && Host.Current.GetService<ITemplateRepository>().Save(path, _service.Create(project));
        }

        /// <summary>Opens the file's template on the (cleared) Preview player; false, with none open, when the file holds no template.</summary>
        public bool OpenTemplate(string path)
        {
            _template = Host.Current?.GetService<ITemplateRepository>()?.Load(path);
            if (_template == null)
                return false;
            CommandModel command = TimelineEdit.Sync(new ProTimeline(), _template.Timeline);
            command.Commands.Insert(0, new CommandItem { Command = "PT_SetAspectRatio", Content = new { _template.AspectRatio?.Width, _template.AspectRatio?.Height } });
            Send(command);
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.AspectRatioChanged, _template.AspectRatio);
            NotifyTimeline();
            return true;
        }

        /// <summary>Shows the template view the template open (none: an empty timeline).</summary>
        public void EnterTemplateModel() => NotifyTimeline();

        /// <summary>Closes the template open: its tracks leave the Preview player.</summary>
        public void ExitTemplateModel()
        {
            if (_template != null)
                Send(TimelineEdit.Sync(_template.Timeline, new ProTimeline()));
            _template = null;
            NotifyTimeline();
        }

        /// <summary>The categories of the catalogue's materials of the type, for the template's material panel.</summary>
        public void LoadTemplateMaterialCategory(MaterialCategoryType type) =>
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.TemplateMaterialChanged, new MaterialEventEntity { Status = MaterialEventType.RefreshCategory, Type = type, Categories = Catalogue(type).Item1 });

        /// <summary>The catalogue's materials of the type in the category (every one for "All" or none named).</summary>
        public void LoadTemplateMaterialCategoryItems(MaterialCategoryType type, string categoryName)
        {
            Tuple<List<ICategory>, List<MaterialModel>> catalogue = Catalogue(type);
            List<MaterialModel> items = catalogue.Item2
                .Where(m => string.IsNullOrEmpty(categoryName) || ("/" + m.CategoryPathName + "/").Contains("/" + categoryName + "/"))
                .GroupBy(m => m.ID).Select(g => g.First()).ToList();
            _notifyTrackEvent.Notify(ProfessionalTrackEventType.TemplateMaterialChanged, new MaterialEventEntity
            {
                Status = MaterialEventType.RefreshCategoryItems, Type = type, CategoryName = categoryName, Categories = catalogue.Item1, Materials = items
            });
        }

        public List<TemplateSegment> LoadTemplateMediaTextSegments() => _template == null ? new List<TemplateSegment>() : _service.Segments(_template.Timeline);

        public IExecuteCommand ReplaceTemplateMedia(string id, MaterialModel material, int trimLeft, int trimRight) =>
            _template == null ? null : new TemplateCommand(this, t => _service.Replace(t, id, material, trimLeft, trimRight)).OrNull();

        public IExecuteCommand TrimTemplateMedia(string clipId, string trackId, int inVal, int duration) =>
            _template == null ? null : new TemplateCommand(this, t => _service.Trim(t, clipId, trackId, inVal, duration)).OrNull();

        /// <summary>Resets a text segment of the open template (ClipLogic.SetText).</summary>
        public IExecuteCommand ResetText(AddClipContent clip, TextEditPropertiesModel text) =>
            _template == null || clip == null ? null : new TemplateCommand(this, t => new ClipLogic(t).SetText(clip.ID, text, true)).OrNull();

        /// <summary>The catalogue's resource type of a category type is the material panel's.</summary>
        private static Tuple<List<ICategory>, List<MaterialModel>> Catalogue(MaterialCategoryType type) =>
            Host.Current.GetService<IElementsService>().LoadMaterials(MaterialMergeController.ConvertCategoryToResourceType(type));

        private static void Send(CommandModel command) => Host.Current?.GetService<IPCContainer>()?.Send(EPort.Preview, command, 60000);

        private void NotifyTimeline() => _notifyTrackEvent.NotifyTimeline(_template?.Timeline ?? new ProTimeline());

        /// <summary>A change of the open template's timeline, on the template history (whose port is the Preview player's); the template view is then told. A template closed since is left alone.</summary>
        private class TemplateCommand : TimelineEdit
        {
            private readonly TemplateController _owner;
            private readonly TemplateModel _template;

            public TemplateCommand(TemplateController owner, Action<ProTimeline> change) : base(change)
            {
                _owner = owner;
                _template = owner._template;
            }

            protected override ProTimeline Timeline { get => _template.Timeline; set => _template.Timeline = value; }

            private bool IsOpen => _owner._template == _template;

            public override CommandModel Execute() => IsOpen ? base.Execute() : new CommandModel();

            public override CommandModel UnExecute() => IsOpen ? base.UnExecute() : new CommandModel();

            public override void AfterExecuteCmd()
            {
                if (IsOpen)
                    _owner.NotifyTimeline();
            }
        }
    }
}

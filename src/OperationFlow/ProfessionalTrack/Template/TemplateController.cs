using System;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Models.ProfessionalEntity.Track;
using SelneTro.Models;

namespace SelneTro.OperationFlow.ProfessionalTrack.Template
{
    internal class TemplateController
    {
        private readonly Func<ProfessionalTrackEventEntity, Task> _notifyTrackEvent;

        public TemplateController(Func<ProfessionalTrackEventEntity, Task> notifyTrackEvent)
        {
            _notifyTrackEvent = notifyTrackEvent;
        }

        public bool SaveAsTemplate(string path) => throw new NotImplementedException();

        public bool OpenTemplate(string path) => throw new NotImplementedException();

        public void EnterTemplateModel() => throw new NotImplementedException();

        public void ExitTemplateModel() => throw new NotImplementedException();

        public void LoadTemplateMaterialCategory(MaterialCategoryType type) => throw new NotImplementedException();

        public void LoadTemplateMaterialCategoryItems(MaterialCategoryType type, string categoryName) => throw new NotImplementedException();

        public object LoadTemplateMediaTextSegments() => throw new NotImplementedException();

        public BaseCommand ReplaceTemplateMedia(string id, MaterialModel material, int trimLeft, int trimRight) => throw new NotImplementedException();

        public BaseCommand TrimTemplateMedia(string clipId, string trackId, int inVal, int duration) => throw new NotImplementedException();
    }
}

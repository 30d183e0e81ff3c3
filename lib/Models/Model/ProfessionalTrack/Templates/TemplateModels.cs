using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.ProfessionalTrack.Models;

namespace SelneTro.Models.Model.ProfessionalTrack.Templates
{
    /// <summary>A template file (.tpl): a professional timeline whose media and text clips (the segments) are filled in anew.</summary>
    public class TemplateModel
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public AspectRatioModel AspectRatio { get; set; }
        public ProTimeline Timeline { get; set; }
    }

    /// <summary>A replaceable media or text clip of a template: where it lies and what it plays, without the material itself.</summary>
    public class TemplateSegment
    {
        public string ClipId { get; set; }
        public string TrackId { get; set; }
        public bool IsText { get; set; }
        public int BeginTime { get; set; }
        public int Duration { get; set; }
        public int In { get; set; }
        public string Name { get; set; }
    }
}

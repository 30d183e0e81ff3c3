/*
 * Carries template media edits: a replacement material for clip Id with its left and right trims,
 * and a trim of a track's clip given as InVal and Duration.
 */
using SelneTro.Models;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Template
{
    public class ReplaceTemplateMediaEntity
    {
        public string Id { get; set; }
        public MaterialModel Material { get; set; }
        public int TrimLeft { get; set; }
        public int TrimRight { get; set; }
    }

    public class TrimTemplateMediaEntity
    {
        public string ClipId { get; set; }
        public string TrackId { get; set; }
        public int InVal { get; set; }
        public int Duration { get; set; }
    }
}

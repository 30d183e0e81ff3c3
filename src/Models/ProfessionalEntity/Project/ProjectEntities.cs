namespace SelneTro.Bridge.Models.ProfessionalEntity.Project
{
    public class OpenProjectEntity
    {
        public string FileName { get; set; }
        public bool IsAutoSave { get; set; }
    }

    /// <summary>Materials of the library put on the timeline one after another from Time, on the track TrackId (none: where they belong).</summary>
    public class MaterialsAddEntity
    {
        public System.Collections.Generic.List<SelneTro.Models.MaterialModel> Materials { get; set; }
        public string TrackId { get; set; }
        public int Time { get; set; }
    }
}

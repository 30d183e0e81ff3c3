namespace SelneTro.Bridge.Models.ProfessionalEntity.Project
{
    public class OpenProjectEntity
    {
        public string FileName { get; set; }
        public bool IsAutoSave { get; set; }
    }

    public class MaterialsAddEntity
    {
    }
}

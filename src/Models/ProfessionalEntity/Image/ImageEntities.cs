/*
 * Carries a picture clip's edits as before and after models: basic properties, and rotation models
 * for the colour edit. ImageCommandFactory's builders take these types and apply only the
 * destination.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Image
{
    public class EditImageBasicPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public MedisBasicEditPropertiesModel SrcProperties { get; set; }
        public MedisBasicEditPropertiesModel DestProperties { get; set; }
    }

    public class EditImageColorPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public MedisRotationEditPropertiesModel SrcProperties { get; set; }
        public MedisRotationEditPropertiesModel DestProperties { get; set; }
    }
}

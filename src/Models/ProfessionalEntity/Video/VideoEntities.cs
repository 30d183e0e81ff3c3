/*
 * Carries a video clip's edits as before and after models. VideoCommandFactory's builders take
 * these types, apply only DestProperties, and do not read SrcProperties.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Video
{
    public class EditVideoBasicPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public MedisBasicEditPropertiesModel SrcProperties { get; set; }
        public MedisBasicEditPropertiesModel DestProperties { get; set; }
    }

    public class EditVideoColorPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        public MedisRotationEditPropertiesModel SrcProperties { get; set; }
        public MedisRotationEditPropertiesModel DestProperties { get; set; }
    }
}

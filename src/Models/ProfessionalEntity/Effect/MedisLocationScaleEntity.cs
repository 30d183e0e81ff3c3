/*
 * Carries a clip with its resize properties before and after;
 * AnimationOper.SetAnimationLocationScale takes the same model types.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Effect
{
    public class MedisLocationScaleEntity
    {
        public AddClipContent ClipContent { get; set; }
        public ResizeEditPropertiesModel SrcPropertiesModel { get; set; }
        public ResizeEditPropertiesModel ChangePropertiesModel { get; set; }
    }
}

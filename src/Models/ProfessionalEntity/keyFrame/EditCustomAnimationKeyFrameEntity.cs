/*
 * A keyframe edit's clip with resize properties before and after; the keyframe command builder
 * applies only the destination.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.Models.ProfessionalEntity.keyFrame
{
    public class EditCustomAnimationKeyFrameEntity
    {
        public AddClipContent ClipContent { get; set; }
        public ResizeEditPropertiesModel SrcProperties { get; set; }
        public ResizeEditPropertiesModel DestProperties { get; set; }
    }
}

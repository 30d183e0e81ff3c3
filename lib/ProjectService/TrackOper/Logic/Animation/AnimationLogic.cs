using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Text;

namespace SelneTro.ProjectService.TrackOper.Logic.Animation
{
    /// <summary>Text-animation clips of the simple track (kept with the text clips on the numbered tracks).</summary>
    public class AnimationLogic : TextAnimationLogic
    {
        public AnimationLogic() : base("ANIMATION") { }

        /// <summary>Gives the clip the position and size of dest (src is what it had, kept for the record).</summary>
        public CommandModel EditProperty(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest)
        {
            clip.Resize = new ResizeEditPropertiesModel { Transform_X = dest.Transform_X, Transform_Y = dest.Transform_Y, Scale_X = dest.Scale_X, Scale_Y = dest.Scale_Y };
            return Command("ALTER", clip);
        }
    }
}

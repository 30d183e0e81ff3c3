/*
 * Value holders the property editors work with: audio gain and fades, media flips, rotation, a
 * frame count and applied materials, and colour adjustments with a LUT choice. They also hold
 * position and scale, playback speed, text HTML and transition settings.
 */
using SelneTro.Bll.Services;
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Model.PropertyEditModel
{
    public class AudioEditPropertiesModel
    {
        /// <summary>
        /// VolumeGain is a string, while the fades are whole numbers.
        /// </summary>
        public string VolumeGain { get; set; }
        public int FadeIn { get; set; }
        public int FadeOut { get; set; }
    }

    public class MedisBasicEditPropertiesModel
    {
        public bool FlipH { get; set; }
        public bool FlipV { get; set; }
        public int MediaRotation { get; set; }
        public double Frames { get; set; }
        public bool IsApplyAll { get; set; }
        public MaterialModel EffectMaterialModel { get; set; }
        public MaterialModel MotionMaterialModel { get; set; }
        public MaterialModel VisualEffectModel { get; set; }
    }

    public class MedisRotationEditPropertiesModel
    {
        public float Brightness { get; set; }
        public float Contrast { get; set; }
        public float Saturation { get; set; }
        public LabelledValue<string> LUTItem { get; set; }
        public bool IsApplyAll { get; set; }
    }

    /// <summary>
    /// One instance holds a full position and scale set; AddClipContent uses it for an animation
    /// clip's Resize and as each value of its KeyFrames.
    /// </summary>
    public class ResizeEditPropertiesModel
    {
        public double Transform_X { get; set; }
        public double Transform_Y { get; set; }
        public double Scale_X { get; set; }
        public double Scale_Y { get; set; }
    }

    public class SpeedEditPropertiesModel
    {
        public double MediaSpeed { get; set; }
    }

    public class TextEditPropertiesModel
    {
        public string HtmlContent { get; set; }
        public string FullScreenHtmlContent { get; set; }
    }

    public class TransitionPropertiesModel
    {
        /// <summary>
        /// This is the only model here whose constructor requires every value; the properties stay
        /// settable afterwards.
        /// </summary>
        public TransitionPropertiesModel(double transitionDuration, TransitionType transitionMode, bool isApplyAll)
        {
            TransitionDuration = transitionDuration;
            TransitionMode = transitionMode;
            IsApplyAll = isApplyAll;
        }

        public double TransitionDuration { get; set; }
        public TransitionType TransitionMode { get; set; }
        public bool IsApplyAll { get; set; }
    }
}

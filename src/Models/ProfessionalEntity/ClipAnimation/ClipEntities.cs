/*
 * Plain data carriers for clip edits on the professional timeline. Each one either names a clip by
 * ID and TrackId, or holds the clip content with a source model and a changed model. They contain
 * no logic.
 */
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.Models.ProfessionalEntity.ClipAnimation
{
    public class ClipTrimEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
        /// <summary>
        /// These fields match the trimLeft and trimRight that AudioOper.AudioTrim,
        /// AnimationOper.AnimationTrim and FilterOper.TrimTrackFilter forward to
        /// EffectOper.TrimTrackEffect.
        /// </summary>
        public int TrimLeft { get; set; }
        public int TrimRight { get; set; }
    }

    public class ClipMoveEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
        /// <summary>
        /// Time and DesTrackId match the time and desTrackId parameters of the Move operations,
        /// which EffectOper.MoveTrackEffect forwards unchanged.
        /// </summary>
        public int Time { get; set; }
        public string DesTrackId { get; set; }
    }

    public class ClipMuteEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
        public bool Mute { get; set; }
    }

    public class ClipReverseEditEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
    }

    public class ClipSpeedEditEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
        public double Speed { get; set; }
    }

    public class ClipSpeedReverseEditEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
        public double Speed { get; set; }
        public bool Reverse { get; set; }
    }

    public class ClipAudioEditEntity
    {
        /// <summary>
        /// AudioOper.AudioEdit forwards both the source model and the changed model to
        /// MedisOper.SetClipAudioProperties.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        public AudioEditPropertiesModel SrcPropertiesModel { get; set; }
        public AudioEditPropertiesModel ChangePropertiesModel { get; set; }
    }

    public class EditClipAnimationPropertiesEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// EditClipAnimationCommand hands these same material types to EffectsLogic.SetFilter as
        /// src and dest, and either may be null there.
        /// </summary>
        public MaterialModel SrcProperties { get; set; }
        public MaterialModel DestProperties { get; set; }
    }

    /// <summary>Clips to split at a frame; none named splits every clip the frame falls in.</summary>
    public class BatchSplitClipEntity
    {
        public int Time { get; set; }
        public System.Collections.Generic.List<string> Ids { get; set; }
    }

    public class DeleteClipEntity
    {
        public string ID { get; set; }
        public string TrackId { get; set; }
    }
}

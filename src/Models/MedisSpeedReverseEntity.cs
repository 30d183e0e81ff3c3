/*
 * Holds data for per-clip media edits: speed and reversal, basic, rotation and audio settings,
 * trimming, muting, cropping, splitting, batch splitting, and moves and trims of animation and
 * text clips. Most classes pair the target AddClipContent with either a before-and-after pair of
 * property models or just the new values. None of them contains behaviour, and none initialises
 * its list properties.
 */
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 媒体片段速度反转实体
    /// </summary>
    public class MedisSpeedReverseEntity
    {
        /// <summary>
        /// The target clip. The before and after speed models travel together with plain Speed and
        /// Reverse values.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 原始倍数设置
        /// </summary>
        public SpeedEditPropertiesModel SrcModel { get; set; }
        /// <summary>
        /// 改变后的倍数设置
        /// </summary>
        public SpeedEditPropertiesModel DestModel { get; set; }
        /// <summary>
        /// 倍数
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// 是否反转
        /// </summary>
        public bool Reverse { get; set; }
    }
    /// <summary>
    /// Carries a clip with a candidate speed plus separate ID and TrackId strings, and has no
    /// before-state model.
    /// </summary>
    public class CanSpeedEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 倍数
        /// </summary>
        public double Speed { get; set; }
        public string ID { get; set; }
        public string TrackId { get; set; }
    }

    /// <summary>
    /// 媒体片段基础设置实体
    /// </summary>
    public class MedisBscEffectEntity
    {
        /// <summary>
        /// Holds both the original and the changed settings, unlike MedisMuteEntity, which carries
        /// only the new value.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 原始基础设置属性
        /// </summary>
        public MedisBasicEditPropertiesModel SrcPropertiesModel { get; set; }
        /// <summary>
        /// 改变后的基础设置属性
        /// </summary>
        public MedisBasicEditPropertiesModel ChangePropertiesModel { get; set; }
    }

    /// <summary>
    /// Follows the same before-and-after shape as the basic-settings entity, here for image
    /// rotation.
    /// </summary>
    public class MediaPicRotationEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 图片旋转属性（改变前）
        /// </summary>
        public MedisRotationEditPropertiesModel SrcPropertiesModel { get; set; }
        /// <summary>
        /// 图片旋转属性（改变后）
        /// </summary>
        public MedisRotationEditPropertiesModel ChangePropertiesModel { get; set; }   
    }
    /// <summary>
    /// 媒体片段音频设置实体
    /// </summary>
    public class MedisBscAudioEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 改变前音频设置属性
        /// </summary>
        public AudioEditPropertiesModel SrcPropertiesModel { get; set; }
        /// <summary>
        /// 改变后音频设置属性
        /// </summary>
        public AudioEditPropertiesModel ChangePropertiesModel { get; set; }
    }
    /// <summary>
    /// Carries In and Out values for a clip, whereas MedisTrimEntity carries left and right trim
    /// lengths.
    /// </summary>
    public class MediaFullTrimEntity
    {
        public AddClipContent ClipContent { get; set; }
        public int In { get; set; }
        public int Out { get; set; }
    }
    public class MedisTrimEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 左裁剪长度
        /// </summary>
        public int TrimLeft { get; set; }
        /// <summary>
        /// 右裁剪长度
        /// </summary>
        public int TrimRight { get; set; }

    }
    /// <summary>
    /// 静音实体
    /// </summary>
    public class MedisMuteEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 静音
        /// </summary>
        public bool Mute { get; set; }
    }

    public class MedisCropEditEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// The crop models are written with their full namespace because this file has no using
        /// directive for the Crop namespace.
        /// </summary>
        public SelneTro.Models.Model.Crop.CropEditModel SrcEditProperties { get; set; }
        public SelneTro.Models.Model.Crop.CropEditModel DesEditProperties { get; set; }
    }

    public class MediaFullSplitEntity
    {
        public AddClipContent ClipContent { get; set; }

        /// <summary>
        /// One clip can have several split entries. Each tuple item is unnamed: two ints followed
        /// by two strings.
        /// </summary>
        public List<Tuple<int, int, string, string>> SplitTimes { get; set; }
    }

    /// <summary>
    /// One SplitTime applies to every listed clip, and the clips are grouped by kind in separate
    /// lists typed like the batch delete request.
    /// </summary>
    public class BatchSplitEntity
    {
        public int SplitTime { get; set; }

        public List<AddClipContent> Medias { get; set; }

        public List<AddClipContent> Texts { get; set; }
        public List<AddClipContent> Animations { get; set; }

        public List<AudioClipContent> Audios { get; set; }
    }

    /// <summary>
    /// Uses the same left and right change fields as AudioTrimEntity, but for an AddClipContent
    /// animation or text clip.
    /// </summary>
    public class AnimationTextTrimEntity
    {
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 左边的变化量（谁在变化即赋值谁）
        /// </summary>
        public int LeftChanged { get; set; }
        /// <summary>
        /// 右边的变化量（谁在变化即赋值谁）
        /// </summary>
        public int RightChanged { get; set; }
    }

    /// <summary>
    /// The move target is given by both a destination time and a destination track id, whereas
    /// AudioMoveEntity gives only a BeginTime.
    /// </summary>
    public class AnimationTextMoveEntity
    {
        public AddClipContent ClipContent { get; set; }
        public int DestTime { get; set; }
		public string DesTrackId { get; set; }
    }
}

using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.Models.Model.Crop;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 初始化属性增加素材实体
    /// </summary>
    public class TransitionAddEntity
    {
        /// <summary>
        /// 素材对象
        /// </summary>
        public MaterialModel Material { get; set; }
        /// <summary>
        /// 时间轴中的条目索引
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 批量媒体片段添加实体
    /// </summary>
    public class MedisAddEntity
    {
        /// <summary>
        /// 媒体片段列表
        /// </summary>
        public List<MaterialModel> Materials { get; set; }
        /// <summary>
        /// 时间轴中的条目索引
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 音频裁剪实体
    /// </summary>
    public class AudioTrimEntity
    {
        /// <summary>
        /// 音频实体
        /// </summary>
        public AudioClipContent AudioClipContent { get; set; }
        /// <summary>
        /// 左边边的变化量（谁在变化即赋值谁）
        /// </summary>
        public int LeftChanged { get; set; }
        /// <summary>
        /// 右边的变化量（谁在变化即赋值谁）
        /// </summary>
        public int RightChanged { get; set; }
    }

    /// <summary>
    /// 媒体移动实体
    /// </summary>
    public class MediaMoveEntity
    {
        /// <summary>
        /// 移动的片段
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 移动到的位置
        /// </summary>
        public int ToIndex { get; set; }
    }

    /// <summary>
    /// 转场移动实体
    /// </summary>
    public class TransitionMoveEntity
    {
        /// <summary>
        /// 移动的转场
        /// </summary>
        public AddTransitionContent TransitionContent { get; set; }
        /// <summary>
        /// 移动到的位置
        /// </summary>
        public int ToIndex { get; set; }
    }

    /// <summary>
    /// 音乐移动实体
    /// </summary>
    public class AudioMoveEntity
    {
        /// <summary>
        /// 移动的音乐
        /// </summary>
        public AudioClipContent AudioClipContent { get; set; }
        /// <summary>
        /// 移动到的开始的时间
        /// </summary>
        public int BeginTime { get; set; }
    }

    /// <summary>
    /// 转场应用到所有实体
    /// </summary>
    public class TransitionApplyAllEntity
    {
        /// <summary>
        /// 转场对象
        /// </summary>
        public MaterialModel Material { get; set; }
        /// <summary>
        /// 应用此转场的所有素材
        /// </summary>
        public List<AddClipContent> Medias { get; set; }
    }

    /// <summary>
    /// 媒体片段应用效果应用到所有实体
    /// </summary>
    public class MediaEffectApplyAllEntity
    {
        /// <summary>
        /// 效果对象
        /// </summary>
        public MaterialModel Material { get; set; }
        /// <summary>
        /// 应用此转场的所有素材
        /// </summary>
        public List<AddClipContent> Medias { get; set; }
    }

    /// <summary>
    /// 删除素材效果
    /// </summary>
    public class MedisEffectDeleteEntity
    {
        /// <summary>
        /// Clip whose effect is removed.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
    }


    /// <summary>
    /// 删除素材特效
    /// </summary>
    public class MedisVisualEffectDeleteEntity
    {
        /// <summary>
        /// Clip whose visual effects are removed.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// Ids of the visual effects to remove from the clip.
        /// </summary>
        public List<string> VisualEffectIds { get; set; }
    }

    /// <summary>
    /// 删除素材动效实体
    /// </summary>
    public class MedisMotionDeleteEntity
    {
        /// <summary>
        /// Clip whose motion effect is removed.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
    }

    /// <summary>
    /// 动画素材所属属性编辑实体
    /// </summary>
    public class AnimationEditEntity
    {
        /// <summary>
        /// Animation clip being edited.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// Settings before the edit.
        /// </summary>
        public ResizeEditPropertiesModel SrcEditProperties { get; set; }
        /// <summary>
        /// Settings after the edit.
        /// </summary>
        public ResizeEditPropertiesModel DesEditProperties { get; set; }
    }
    /// <summary>
    /// 字幕素材所属属性编辑实体
    /// </summary>
    public class TextEditEntity
    {
        /// <summary>
        /// Text clip being edited.
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// Settings before the edit.
        /// </summary>
        public TextEditPropertiesModel SrcEditProperties { get; set; }
        /// <summary>
        /// Settings after the edit.
        /// </summary>
        public TextEditPropertiesModel DesEditProperties { get; set; }
    }

    /// <summary>
    /// 动态转场属性编辑实体
    /// </summary>
    public class TransitionEditEntity
    {
        /// <summary>
        /// Transition being edited.
        /// </summary>
        public AddTransitionContent ClipContent { get; set; }
        /// <summary>
        /// Settings before the edit.
        /// </summary>
        public TransitionPropertiesModel SrcEditProperties { get; set; }
        /// <summary>
        /// Settings after the edit.
        /// </summary>
        public TransitionPropertiesModel DesEditProperties { get; set; }
    }


    /// <summary>
    /// 音频素材添加到所属已经存在的音频轨道上实体
    /// </summary>
    public class AudioAddEntity
    {
        /// <summary>
        /// 素材对象
        /// </summary>
        public MaterialModel Material { get; set; }
        /// <summary>
        /// 媒体片段开始时间
        /// </summary>
        public int StartTime { get; set; }
        /// <summary>
        /// 在轨道中的索引
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 音频属性编辑实体
    /// </summary>
    public class AudioEditEntity
    {
        /// <summary>
        /// Audio clip being edited.
        /// </summary>
        public AudioClipContent ClipContent { get; set; }
        /// <summary>
        /// Settings before the edit.
        /// </summary>
        public AudioEditPropertiesModel SrcEditProperties { get; set; }
        /// <summary>
        /// Settings after the edit.
        /// </summary>
        public AudioEditPropertiesModel DesEditProperties { get; set; }
    }

    /// <summary>
    /// 音频倍速反转实体
    /// </summary>
    public class AudioSpeedReverseEntity
    {
        /// <summary>
        /// Audio clip whose speed or direction is changed.
        /// </summary>
        public AudioClipContent ClipContent { get; set; }
        /// <summary>
        /// 倍数
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// 是否反转
        /// </summary>
        public bool Reverse { get; set; }
    }
}

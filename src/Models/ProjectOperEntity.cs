using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.RatioModel;
using System.Collections.Generic;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 时间轴操作实体
    /// </summary>
    public class ProjectOperEntity
    {
        /// <summary>
        /// 项目编辑的操作事件类型
        /// </summary>
        public ProjectOperStatus Status { get; set; }
        /// <summary>
        /// 项目素材内容
        /// </summary>
        public AddClipContent ClipContent { get; set; }
        /// <summary>
        /// 项目轨道内容
        /// </summary>
        public AddTrackContent TrackContent { get; set; }
        /// <summary>
        /// 项目转场内容
        /// </summary>
        public AddTransitionContent TransitionContent { get; set; }
        /// <summary>
        /// 项目音频内容
        /// </summary>
        public AudioClipContent AudioClipContent { get; set; }
        /// <summary>
        /// 操作携带的参数
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// 选中的时间轴素材
        /// </summary>
        public SelectionEneity Selection { get; set; }
        /// <summary>
        /// 刷新属性
        /// </summary>
        public RefreshUIProperty RefreshProperty { get; set; }
        /// <summary>
        /// 比例
        /// </summary>
        public AspectRatioModel AspectRatio { get; set; }
        /// <summary>
        /// 时间轴的长度
        /// </summary>
        public int? TotalTime { get; set; }
        /// <summary>
        /// 是否强制刷新预览界面(在不是播放的状态下更新一下播放预览刷新)
        /// </summary>
        public bool ForcRefresh { get; set; }

        /// <summary>
        /// 拖动时间轴的跳转时间（时间轴刷新的时间==-1不需要刷新）
        /// </summary>
        public int SeekTime { get; set; } = -1;
    }

    /// <summary>
    /// Current timeline selection, split by the kind of item.
    /// </summary>
    public class SelectionEneity
    {
        /// <summary>
        /// 素材的集合，包括字幕
        /// </summary>
        public List<AddClipContent> AddClips { get; set; }

        /// <summary>
        /// 字幕动画的集合
        /// </summary>
        public List<AddClipContent> TextAnimationClips { get; set; }

        /// <summary>
        /// 转场的集合
        /// </summary>
        public List<AddTransitionContent> AddTransitions { get; set; }

        /// <summary>
        /// 音乐的集合
        /// </summary>
        public List<AudioClipContent> AudioClips { get; set; }

        /// <summary>
        /// 是否更新选中的素材的属性编辑面板
        /// </summary>
        public bool UpdateSelectionEdit { get; set; } = true;

        /// <summary>
        /// Every list starts out empty rather than null, so callers can add or iterate straight
        /// away.
        /// </summary>
        public SelectionEneity()
        {
            AddClips = new List<AddClipContent>();
            TextAnimationClips = new List<AddClipContent>();
            AddTransitions = new List<AddTransitionContent>();
            AudioClips = new List<AudioClipContent>();
        }

        /// <summary>
        /// Empties every list but keeps the same instances, so existing references see the cleared
        /// selection.
        /// </summary>
        public void Clear()
        {
            AddClips.Clear();
            TextAnimationClips.Clear();
            AddTransitions.Clear();
            AudioClips.Clear();
        }
    }
}

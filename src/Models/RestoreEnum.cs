namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 项目恢复类型
    /// </summary>
    public enum RestoreEnum
    {
        /// <summary>
        /// 视频效果
        /// </summary>
        Video,
        /// <summary>
        /// 转场
        /// </summary>
        Transition,
        /// <summary>
        /// Track has no description, unlike the other members of this enum.
        /// </summary>
        Track,
        /// <summary>
        /// 动画效果
        /// </summary>
        TextAnimation,
        /// <summary>
        /// 声音效果
        /// </summary>
        Audio,
    }
}

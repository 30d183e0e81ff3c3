namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材类型
    /// </summary>
    public enum MaterialCategoryType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 媒体类型
        /// </summary>
        Media,
        /// <summary>
        /// 转场类型
        /// </summary>
        Transition,
        /// <summary>
        /// 画面特效类型
        /// </summary>
        Effect,
        /// <summary>
        /// 动态效果
        /// </summary>
        Motion,
        /// <summary>
        /// 标题类型
        /// </summary>
        Text,
        /// <summary>
        /// 动画效果
        /// </summary>
        Animation,
        /// <summary>
        /// 特效
        /// </summary>
        VisualEffect,
        /// <summary>
        /// 音频效果
        /// </summary>
        Audio,
        None,
        LocalMedia,
        Music,
        Microphone,
        Filter,
        BubbleText
    }
}

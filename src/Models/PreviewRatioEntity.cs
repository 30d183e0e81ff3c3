using SelneTro.Models.Model.RatioModel;
using System;

using System.Windows;


namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 预览区域切换回调实体
    /// </summary>
    public class PreviewRatioEventEntity
    {
        /// <summary>
        /// 获取预览播放进度
        /// </summary>
        public Func<int> GetPreviewPosition { get; set; }
        /// <summary>
        /// 获取播放句柄
        /// </summary>
        public Func<int> GetPreviewHandleFunc { get; set; }
        /// <summary>
        /// 获取播放器UI宽高
        /// </summary>
        public Func<Size> GetPreviewAreaSizeFunc { get; set; }
        /// <summary>
        /// 调动更新播放器UI宽高Action
        /// </summary>
        public Action<Size> UpdatePreviewSizeAction { get; set; }

        /// <summary>
        /// 调用更新比例Action
        /// </summary>
        public Action<AspectRatioModel> UpdateRatioAction { get; set; }
    }

    /// <summary>
    /// 预览区域分辨率计算实体
    /// </summary>
    public class RatioResolutionRequestEntity
    {

        /// <summary>
        /// Source size used for the ratio calculation.
        /// </summary>
        public Size SrcSize { get; set; }

        /// <summary>
        /// Target ratio size used for the calculation.
        /// </summary>
        public Size RatioSize { get; set; }
    }
}

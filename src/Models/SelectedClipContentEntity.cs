using System.Collections.Generic;

using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// Same shape as UpdatePreviewEditEntity. The lists are not created here and may be null.
    /// </summary>
    public class SelectedClipContentEntity
    {
        /// <summary>
        /// 当前指针位置
        /// </summary>
        public int CurrentPoint { get; set; }

        /// <summary>
        /// 选择元素集合
        /// </summary>
        public List<ITimeLineItem> SelectionElementList { get; set; }

        /// <summary>
        /// 编辑元素集合
        /// </summary>
        public List<ITimeLineItem> EditElementList { get; set; }

        /// <summary>
        /// 是否更新组件
        /// </summary>
        public bool UpdateProperties { get; set; }
    }
}

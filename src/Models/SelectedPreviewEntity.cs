using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 预览信息实体
    /// </summary>
    public class SelectedPreviewEntity
    {
        /// <summary>
        /// 选择的元素
        /// </summary>
        public ITimeLineItem SelectItem { get; set; }
    }
}

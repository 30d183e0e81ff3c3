using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 加载分类实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class LoadCategoryEntity
    {
        /// <summary>
        /// 素材类型
        /// </summary>
        public MaterialCategoryType Type { get; set; }
    }
}

using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 加载素材实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class LoadCategoryItemsEntity
    {
        /// <summary>
        /// Material category whose items are loaded.
        /// </summary>
        public MaterialCategoryType Type { get; set; }

        /// <summary>
        /// Name of the category to load.
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 排序字段
        /// 素材名称 ：IameTitle
        /// 创建时间 ：UpdateTime
        /// </summary>
        public string SortField { get; set; }

        /// <summary>
        /// 排序方式
        /// 升序：asc
        /// 降序：desc
        /// </summary>
        public string SortWay { get; set; }
    }
}

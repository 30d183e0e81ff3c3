using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 排序素材
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class MaterialSortEntity
    {
        /// <summary>
        /// 素材类型
        /// </summary>
        public MaterialCategoryType Type { get; set; }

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

using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材排序参数
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class MaterialSortConfig
    {
        /// <summary>
        /// 排序字段
        /// </summary>
        public string SortField { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortWay { get; set; }
    }
}

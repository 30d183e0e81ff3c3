using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 搜索素材
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class MaterialSearchEntity
    {
        /// <summary>
        /// 素材类型
        /// </summary>
        public MaterialCategoryType Type { get; set; }

        /// <summary>
        /// 搜索文本
        /// </summary>
        public string SearchContent { get; set; }

        /// <summary>
        /// 分类目录
        /// </summary>
        public string CategoryPath { get; set; }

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

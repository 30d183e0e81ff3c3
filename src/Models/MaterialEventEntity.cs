using System.Collections.Generic;

using SelneTro.Models;
using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材事件
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class MaterialEventEntity
    {
        /// <summary>
        /// 素材类型
        /// </summary>
        public MaterialCategoryType Type { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public MaterialEventType Status { get; set; }

        /// <summary>
        /// 素材
        /// </summary>
        public MaterialModel Material { get; set; }

        /// <summary>
        /// 分类列表
        /// </summary>
        public List<ICategory> Categories { get; set; }

        /// <summary>
        /// 删除的分类名
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 素材列表
        /// </summary>
        public List<MaterialModel> Materials { get; set; }
    }
}

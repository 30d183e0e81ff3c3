using System.Collections.Generic;

using SelneTro.Models;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 过滤素材实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class FilterImportMaterialEntity
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public FilterImportMaterialEntity()
        {
            // Both lists start empty, so callers can add without checking for null.
            this.ImportMaterials = new List<MaterialModel>();
            this.ProjectMaterials = new List<MaterialModel>();
        }

        /// <summary>
        /// 导入的素材列表
        /// </summary>
        public List<MaterialModel> ImportMaterials { get; set; }

        /// <summary>
        /// 项目中的素材列表
        /// </summary>
        public List<MaterialModel> ProjectMaterials { get; set; }
    }
}

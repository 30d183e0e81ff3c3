using System;
using System.Collections.Generic;

using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材下载
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class MaterialDownloadEntity
    {
        /// <summary>
        /// 资源类型
        /// </summary>
        public ResourceTypes Type { get; set; }

        /// <summary>
        /// 下载项
        /// </summary>
        public List<MaterialModelProxy> DnldItems { get; set; }
    }
}

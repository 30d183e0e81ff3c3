using System;

using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 下载进度实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class DownLoadProgressUpdateSetingEntity
    {
        /// <summary>
        /// 事件
        /// </summary>
        public Action<DownloadEventHandleModel> DownLoadProgressUpdate;

        /// <summary>
        /// 资源类型
        /// </summary>
        public ResourceTypes Type { get; set; }
    }
}

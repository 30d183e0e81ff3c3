using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 时间轴事件订阅实体
    /// </summary>
    public class ProjectOperEventEntity
    {
        /// <summary>
        /// 时间轴同步事件
        /// </summary>
        public Action<ProjectOperEntity> OnProjectOperEvent { get; set; }
    }
}

using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 删除状态事件实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class RemoveStatusEventEntity
    {
        /// <summary>
        /// 模块
        /// </summary>
        public string Modules { get; set; }
    }
}

using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 添加状态事件实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class AddStatusEventEntity
    {
        /// <summary>
        /// 模块
        /// </summary>
        public string Modules { get; set; }

        /// <summary>
        /// 事件
        /// </summary>
        public Action<ModulesStatusEntity> ModulesEvent { get; set; }
    }
}

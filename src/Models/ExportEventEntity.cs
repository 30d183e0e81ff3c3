using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 导出配置实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-23 16:15:42
    /// </summary>
    public class ExportEventEntity
    {
        /// <summary>
        /// 导出完成状态
        /// </summary>
        public Action<bool> ExportComplete { get; set; }

        /// <summary>
        /// 导出异常
        /// </summary>
        public Action<string> ExportErrorAction { get; set; }

        /// <summary>
        /// 导出进度
        /// </summary>
        public Action<double> ExportPercentageAction { get; set; }

        /// <summary>
        /// 导出消耗时间
        /// </summary>
        public Action<string> ExportTakeTimeAction;
    }
}

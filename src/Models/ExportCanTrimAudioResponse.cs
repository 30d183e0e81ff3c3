using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 可截取音频响应
    /// Version: v1.0.0
    /// CreateTime: 2016-02-23 16:15:42
    /// </summary>
    public class ExportCanTrimAudioResponse
    {
        /// <summary>
        /// 是否可以截取
        /// </summary>
        public bool CanTrim { get; set; }

        /// <summary>
        /// 截取最大时间（s）
        /// </summary>
        public int MaxTime { get; set; }
    }
}

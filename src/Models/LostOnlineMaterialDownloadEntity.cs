using System;
using System.Collections.Generic;
using System.Threading;

using SelneTro.Models;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材下载
    /// Version: v1.0.0
    /// CreateTime: 2016-09-08
    /// </summary>
    public class LostOnlineMaterialDownloadEntity
    {
        /// <summary>
        /// 下载项
        /// </summary>
        public List<MaterialModel> LostOnlineMaterials { get; set; }

        /// <summary>
        /// 下载事件处理
        /// </summary>
        public Action<string, bool, int, int> DownloadEventHandle { get; set; }

        /// <summary>
        /// 下载队列加载完成后事件处理
        /// </summary>
        public Action DownloadQueueCompletionHandle { get; set; }

        /// <summary>
        /// 下载配置加载完成后事件处理
        /// </summary>
        public Action ConfigDownloadCompletionHandle { get; set; }

        /// <summary>
        /// cancel下载
        /// </summary>
        public CancellationToken Token { get; set; }
    }
}

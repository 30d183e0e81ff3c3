using System;

using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using SelneTro.RatioService;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 编辑背景请求实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class EditBackgroundEntity : IDisposable
    {
        /// <summary>
        /// 当前指针位置
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// 输出路径
        /// </summary>
        public string ImageOutPath { get; set; }

        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 素材模型
        /// </summary>
        public MaterialModel MaterialModel { get; set; }

        /// <summary>
        /// Holds no resources, so Dispose does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

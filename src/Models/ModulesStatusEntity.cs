using System;
using System.Collections.Generic;

using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 模块状态
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class ModulesStatusEntity
    {
        /// <summary>
        /// 模块
        /// </summary>
        public ModulesStatus Status { get; set; }

        /// <summary>
        /// 编辑的时间轴元素
        /// </summary>
        public List<ITimeLineItem> SelectedContent { get; set; }

        /// <summary>
        /// 选择Element的集合
        /// </summary>
        public List<ITimeLineItem> SelectionElementList { get; set; }

        /// <summary>
        /// 扩展属性
        /// </summary>
        public object Tag { get; set; }
    }
}

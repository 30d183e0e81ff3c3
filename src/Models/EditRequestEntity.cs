using System;
using System.Collections.Generic;
using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 编辑请求实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class EditRequestEntity : IDisposable
    {
        /// <summary>
        /// 当前指针位置
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// 编辑素材列表
        /// </summary>
        public IList<ITimeLineItem> EditElementList { get; set; }

        /// <summary>
        /// 选择素材列表
        /// </summary>
        public IList<ITimeLineItem> SelectionElementList { get; set; }

        /// <summary>
        /// 获取背景完成行为
        /// </summary>
        public Action AfterGetBackground { get; set; }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            // Clear empties the lists themselves. Any other holder of the same list objects sees
            // them empty too.
            if (EditElementList != null)
            {
                EditElementList.Clear();
            }
            if (SelectionElementList != null)
            {
                SelectionElementList.Clear();
            }
        }
    }
}

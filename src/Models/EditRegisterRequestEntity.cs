using System;
using System.Collections.Generic;

using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 编辑注册请求实体
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class EditRegisterRequestEntity : IDisposable
    {
        /// <summary>
        /// 更新编辑回调
        /// </summary>
        public Action<IList<ITimeLineItem>, IList<ITimeLineItem>> UpdateEditAction { get; set; }

        /// <summary>
        /// 更新编辑背景回调
        /// </summary>
        public Action<string> UpdateEditBackgroundAction { get; set; }

        /// <summary>
        /// 获取速度回调
        /// </summary>
        public Func<string, double> GetSpeedValueFunc { get; set; }

        /// <summary>
        /// 获取翻转回调
        /// </summary>
        public Func<string, bool> GetRevertFunc { get; set; }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            // Clearing the callbacks drops the references to their targets, so the targets are no
            // longer kept alive by this entity.
            this.UpdateEditAction = null;
            this.UpdateEditBackgroundAction = null;
            this.GetSpeedValueFunc = null;
            this.GetRevertFunc = null;
        }
    }
}

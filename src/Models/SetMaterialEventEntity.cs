using System;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材事件
    /// Version: v1.0.0
    /// CreateTime: 2016-02-19 14:08:21
    /// </summary>
    public class SetMaterialEventEntity
    {
        /// <summary>
        /// 修改属性
        /// </summary>
        public Action<MaterialEventEntity> MaterialEvent { get; set; }
    }
}

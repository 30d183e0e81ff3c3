/*
 * Carries the list of materials to be deleted, with no behaviour of its own.
 */
using System.Collections.Generic;

using SelneTro.Models;

namespace SelneTro.Bridge.Models
{
    public class MaterialDeleteEntity
    {
        /// <summary>
        /// 素材列表
        /// </summary>
        public List<MaterialModel> Materials { get; set; }
    }
}

/*
 * Request payload pairing a source size with a ratio size, both typed as WPF Size.
 */
using System.Drawing;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 请求分辨率轉換属性
    /// </summary>
    internal class RatioResolutionRequestEntity
    {
        public System.Windows.Size SrcSize { get; set; }
        public System.Windows.Size RatioSize { get; set; }
    }
}

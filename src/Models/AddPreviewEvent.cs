/*
 * Two property bags. One pairs a preview player id and a source string with callbacks for play
 * status, progress and command completion. The other holds only the id and the source.
 */
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model;
using System;

namespace SelneTro.Bridge.Models
{
    public class AddPreviewEvent
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }

        public string Source { get; set; }
        public Action<PlayStatus> StatusChange { get; set; }
        public Action<PlayProgressInfo> ProgressChanged { get; set; }
        public Action CommandCompleted { get; set; }
    }
    public class RemovePreviewEvent
    {
        /// <summary>
        /// 预览播放器id
        /// </summary>
        public string PlayerId { get; set; }
        public string Source { get; set; }
    }
}

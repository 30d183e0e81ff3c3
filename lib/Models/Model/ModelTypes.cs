/*
 * Small shared models: a material's download state with whole-number progress for its resource
 * type, and the kind of an operation, where Invalid is the default zero value. The last one pairs
 * the playback position with the total frames.
 */
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Models.Model
{
    public class DownloadEventHandleModel
    {
        public MaterialModel MaterialModel { get; set; }
        public ResourceTypes ResourceType { get; set; }
        public bool IsDownload { get; set; }
        public bool IsDownloading { get; set; }
        public int ProgressValue { get; set; }
    }

    public enum OperateCommand
    {
        Invalid,
        Insert,
        Apply
    }

    public class PlayProgressInfo
    {
        public int CurrentFrame { get; set; }
        public int TotalFrame { get; set; }
        /// <summary>What the caller of UpdateTotalFrame handed in, or null.</summary>
        public object Tag { get; set; }
    }
}

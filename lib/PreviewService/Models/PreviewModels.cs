/*
 * Carrier types for preview requests: a seek with a refresh flag and optional completion callback,
 * a material or a screenshot addressed to a player by id, and a total-frame update with the frame
 * to seek to. ScreenshotInfo holds the output file and size.
 */
using System;
using SelneTro.Models;

namespace SelneTro.PreviewService.Models
{
    public class SeekModel
    {
        public string SourceId { get; set; }
        public int Frame { get; set; }
        public bool ForcRefresh { get; set; }
        public Action Complete { get; set; }
    }

    public class PreviewMaterialEntity
    {
        public string PlayerId { get; set; }
        public MaterialModel Material { get; set; }
    }

    public class PreviewUpdateTotalFrameEntity
    {
        public string PlayerId { get; set; }
        public int SeekFrame { get; set; }
    }

    public class ProducersScreenshotEntity
    {
        public string PlayerId { get; set; }
        public ScreenshotInfo Info { get; set; }
    }

    public class PreviewScreenshotEntity
    {
        public string PlayerId { get; set; }
        public ScreenshotInfo Info { get; set; }
    }

    /// <summary>Where a screenshot goes and its size (0: the player's size).</summary>
    public class ScreenshotInfo
    {
        public string FilePath { get; set; }
        /// <summary>
        /// PreviewManager.Screenshot passes Width and Height to the engine unchanged; only
        /// TakePlayerViewImage replaces them with the view size.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
    }
}

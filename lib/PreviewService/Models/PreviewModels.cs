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
        public object Info { get; set; }
    }

    public class PreviewScreenshotEntity
    {
        public string PlayerId { get; set; }
        public object Info { get; set; }
    }
}

/*
 * Wraps a MaterialModel with its list item download state: downloaded, downloading, not found and
 * progress.
 */
namespace SelneTro.Models.CustomerListBoxModel
{
    public class MaterialModelProxy
    {
        public MaterialModel RealData { get; set; }
        public bool IsDownload { get; set; }
        public bool IsDownloading { get; set; }
        public bool IsNotFound { get; set; }
        public double DnldProgress { get; set; }
    }
}

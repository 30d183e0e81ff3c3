/*
 * Crop settings: a ratio mode, the four edges and a max info, all held as strings.
 */
namespace SelneTro.Models.Model.Crop
{
    public class CropEditModel
    {
        public string RatioMode { get; set; }
        public string Left { get; set; }
        public string Top { get; set; }
        public string Right { get; set; }
        public string Bottom { get; set; }
        public string CropMaxInfo { get; set; }
    }
}

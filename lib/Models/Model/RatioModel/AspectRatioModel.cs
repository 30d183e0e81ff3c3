namespace SelneTro.Models.Model.RatioModel
{
    /// <summary>An aspect ratio, e.g. Name "16:9", Width 16, Height 9. A new model is the default ratio, 16:9.</summary>
    public class AspectRatioModel
    {
        public string Name { get; set; } = "16:9";
        public int Width { get; set; } = 16;
        public int Height { get; set; } = 9;
    }
}

namespace SelneTro.Models.Model.RatioModel
{
    public class AspectRatioModel
    {
    }
}

/*
 * Guide service contract; it declares no members to implement.
 */
namespace SelneTro.GuideService.Interfaces
{
    public interface IGuideService { }
}

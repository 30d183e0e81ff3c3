/*
 * Implements the empty IGuideService contract without adding any members.
 */
using SelneTro.GuideService.Interfaces;

namespace SelneTro.GuideService
{
    public class GuideServiceStartup : IGuideService { }
}

using SelneTro.GAService.Models;

namespace SelneTro.Bridge.SingleFlow.ReflectCommand
{
    /// <summary>
    /// Analytics record: an effect was applied to every clip (MediaEffectApplyAllCommand).
    /// </summary>
    internal class Effectapplytoall : RecordBaseModel
    {
    }
}

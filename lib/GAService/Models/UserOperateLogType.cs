/*
 * Kinds of material operation, passed as the log type to IUserOperateData.MeterialOperate.
 */
namespace SelneTro.GAService.Models
{
    public enum UserOperateLogType
    {
        BasMaterial,
        BasUseEffect,
        VesUseEffects,
        ObSEtPanAndZoomMaterial,
        TxtSetEffectMaterial,
        AddCaptions,
        TranScene,
        Transition,
        BgmMaterial,
        UseMaterials
    }
}

/*
 * Enumerates material counter and category refresh events, valued 0 through 4 in declaration
 * order.
 */
namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 素材事件类型
    /// </summary>
    public enum MaterialEventType
    {
        AddMaterialCounter = 0,
        ReduceMaterialCounter,
        ClearMaterialSelectCounter,
        RefreshCategory,
        RefreshCategoryItems
    }
}

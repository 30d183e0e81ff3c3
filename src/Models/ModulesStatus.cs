/*
 * Enumerates three module display states, valued 0, 1 and 2.
 */
namespace SelneTro.Bridge.Models
{
    /// <summary>
    ///模块状态
    /// </summary>
    public enum ModulesStatus
    {
        ShowPreviewPlayer = 0,
        ShowPreviewEdit,
        ShowEditProperties
    }
}

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 刷新ui属性
    /// 需要在修改项目容器属性后，刷新ui则在此枚举中增加枚举刷新类型
    /// </summary>
    public enum RefreshUIProperty
    {
        None = 0,
        /// <summary>
        /// Add a new member here whenever a project-container change needs the UI to refresh.
        /// </summary>
        RefreshMediaParam,
    }
}

namespace SelneTro.ProjectService.Storage.Repostories
{
    /// <summary>Keeps the number of exports this copy has made.</summary>
    public interface ISecurityRole
    {
        int GetExportNum();
        void SetExportNum(int num);
    }
}

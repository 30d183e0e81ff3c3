namespace SelneTro.ProjectService.Storage.Repostories
{
    public interface ISecurityRole
    {
    }
}

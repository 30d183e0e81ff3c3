namespace SelneTro.AutoTaskService.Interfaces
{
    public interface IRotateFlipStateManager { }
    public interface ITemplateRepository { }
    public interface IThumb { }
    public interface IUserConfig { }
}

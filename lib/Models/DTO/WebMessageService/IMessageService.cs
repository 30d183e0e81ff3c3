namespace SelneTro.Models.DTO.WebMessageService
{
    public interface IMessageService
    {
        string GetMessage();
    }
}

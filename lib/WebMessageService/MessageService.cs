using System;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.DTO.WebMessageService;

namespace SelneTro.WebMessageService
{
    public class MessageService : IMessageService
    {
        private readonly ILog _log;

        public MessageService(ILog log)
        {
            _log = log;
        }

        public string GetMessage() => throw new NotImplementedException();
    }
}

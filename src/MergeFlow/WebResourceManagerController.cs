using SelneTro.Bridge.Models;
using SelneTro.Bridge.Routes;
using SelneTro.Bridge.SingleFlow.Message;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using Newtonsoft.Json;

namespace SelneTro.Bridge.MergeFlow
{
    internal class WebResourceManagerController : BaseMergeController
    {
        private MessageController _messageController;

        public override void InitApi()
        {
            // The message controller is built in InitApi, not the constructor, so GetMessage needs
            // InitApi to have run first.
            ILog logger = System.Windows.Application.Current.GetService<ILog>();
            _messageController = new MessageController(logger);
            _dicApi["GetMessage"] = GetMessage;
        }


        public ResponseEntity GetMessage(RequestEntity requestEntity)
        {

           // The message controller builds the whole response, including its Code.
           return _messageController.GetMessage(requestEntity);
        }
    }
}

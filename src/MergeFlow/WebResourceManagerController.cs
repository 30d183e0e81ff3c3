/*
 * Serves the single GetMessage request under the WebResource route. It derives from BaseController
 * and keeps its own handler table, filled by InitApi from the constructor. InitApi also builds the
 * MessageController with a logger from the application's services.
 */
using SelneTro.Bridge.FlowController;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Routes;
using SelneTro.Bridge.SingleFlow.Message;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.MergeFlow
{
    [RouteAttribute(Name = "WebResource")]
    internal class WebResourceManagerController : BaseController
    {
        private MessageController _messageController;
        private Dictionary<string, Func<RequestEntity, ResponseEntity>> _dicApi = new Dictionary<string, Func<RequestEntity, ResponseEntity>>();

        public WebResourceManagerController()
        {
            InitApi();
        }

        public void InitApi()
        {
            ILog logger = System.Windows.Application.Current.GetService<ILog>();
            _messageController = new MessageController(logger);
            _dicApi["GetMessage"] = GetMessage;
        }


        [RouteAttribute(Name = "GetMessage")]
        public ResponseEntity GetMessage(RequestEntity requestEntity)
        {

           // Returns MessageController's response object as it is, with no payload check of its
           // own.
           return _messageController.GetMessage(requestEntity);
        }
    }
}

/*
 * Wraps the message service's result in a response object. Success gives Code 1 with the messages
 * as Data; a null result from the service gives Code 0 with a failure text.
 */
using SelneTro.Common;
using SelneTro.Common.Factory;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.DTO.WebMessageService;
using SelneTro.WebMessageService;
using System;

namespace SelneTro.Bridge.SingleFlow.Message
{
    public class MessageController : IDisposable
    {
        private readonly ILog _logger;
        private readonly IMessageService _messageService;

        public MessageController(ILog logger)
        {
            _logger = logger;
            // The service is created here with the given logger rather than resolved from the
            // application.
            _messageService = new MessageService(_logger);
        }

        /// <summary>
        /// 获取系统消息
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public ResponseEntity GetMessage(RequestEntity requestEntity)
        {
            // Starts as success, and any non-null result keeps it that way. The request argument
            // is not read.
            ResponseEntity responseEntity = new ResponseEntity
            {
                Code = 1
            };

            var messages = _messageService.GetMessage();

            if (messages == null)
            {
                responseEntity.Code = 0;
                responseEntity.Msg = "get message failed";
            }
            else
            {
                responseEntity.Data = messages;
            }

            return responseEntity;
        }

        public void Dispose()
        {
        }
    }
}

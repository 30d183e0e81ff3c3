using System;
using System.Collections.Generic;

namespace SelneTro.Models.DTO.WebMessageService
{
    public interface IMessageService
    {
        /// <summary>The messages of the web message service, or null when they can't be read.</summary>
        List<WebMessage> GetMessage();
    }

    /// <summary>A message of the web message service.</summary>
    public class WebMessage
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Url { get; set; }
        public DateTime PublishTime { get; set; }
    }
}

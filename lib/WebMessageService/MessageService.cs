/*
 * Fetches the web message list from the URL in the WebMessageUrl setting, decoding the UTF-8 body
 * as JSON into WebMessage objects. Any failure is logged with the URL, and the caller gets null.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.DTO.WebMessageService;

namespace SelneTro.WebMessageService
{
    /// <summary>Reads the messages from the web message service (setting WebMessageUrl).</summary>
    public class MessageService : IMessageService
    {
        private readonly ILog _log;

        public MessageService(ILog log)
        {
            _log = log;
        }

        public List<WebMessage> GetMessage()
        {
            string url = ConfigurationManager.AppSettings["WebMessageUrl"];
            try
            {
                // DownloadString throws on a missing setting (null URL), on a network error or on
                // a bad HTTP status, and DeserializeObject throws on malformed JSON; the catch
                // below handles each of these.
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    return JsonConvert.DeserializeObject<List<WebMessage>>(client.DownloadString(url));
            }
            catch (Exception ex)
            {
                _log.Log(LogType.ERROR, "Reading the web messages failed: " + url, ex);
                // Callers get null rather than an empty list after any failure, so they must check
                // for null before iterating.
                return null;
            }
        }
    }
}

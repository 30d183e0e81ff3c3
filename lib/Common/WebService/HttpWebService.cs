using SelneTro.LogFactory.ITF;

namespace SelneTro.Common.WebService
{
    public interface IWebService
    {
    }

    public class HttpWebService : IWebService
    {
        private readonly ILog _logger;

        public HttpWebService(ILog logger)
        {
            _logger = logger;
        }
    }
}

// Stand-in for the ad service: there is no ad server, so no ad messages are loaded.
using SelneTro.Bll.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.AdvertService
{
    /// <summary>Ads stand-in: there is no ad server, so loading finds no messages and only logs that.</summary>
    public class AdvertMessageService : IAdMessageService
    {
        private readonly ILog _log;

        public AdvertMessageService(ILog log)
        {
            _log = log;
        }

        public void LoadMessage()
        {
            _log.Log(LogType.INFO, "advert messages: no ad server configured, none loaded.");
        }
    }
}

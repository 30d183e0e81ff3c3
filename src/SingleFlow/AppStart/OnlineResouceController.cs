/*
 * The constructor reads the onlineCatesConfig setting. LoadOnlineResource decrypts it and passes
 * it, with the product version trimmed to major.minor.build, to the elements service; an empty
 * setting skips loading.
 */
using System.Configuration;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

using SelneTro.Common.Utls;
using SelneTro.ElementsManager.ITF;
using Path = System.IO.Path;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    internal class OnlineResouceController
    {
        string _OnlineResourceUrl;
        public OnlineResouceController()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // If the key is missing, the indexer returns null and reading Value throws.
            _OnlineResourceUrl = config.AppSettings.Settings["onlineCatesConfig"].Value;
        }
        public async Task LoadOnlineResource(IElementsService elementService)
        {
            if (!string.IsNullOrEmpty(_OnlineResourceUrl))
            {
                var url = FTPUtl.DesDecrypt(_OnlineResourceUrl);
                var version = new System.Version(FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location).ProductVersion);
                await elementService.InitiateOnlineVersion(url, $"{version.Major}.{version.Minor}.{version.Build}");
            }
        }
    }
}

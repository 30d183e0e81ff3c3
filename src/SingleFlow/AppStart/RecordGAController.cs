/*
 * Thin wrappers that forward addresses to IRecordGA. LaunchTracking starts from a built-in
 * address, replaces it with launch_url when the exe config defines that key, and sends only a
 * non-empty address to a non-null recorder.
 */
using System.Configuration;
using System.Linq;

using SelneTro.Infrastructure.Interfaces;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// 记录谷歌控制器
    /// Version: v1.0.0
    /// CreateTime: 2016-03-03 14:26:53
    /// </summary>
    internal class RecordGAController
    {
        public void ShowWebGA(IRecordGA recordGA, string url)
        {
            recordGA.DisplayRecord(url);
        }

        public void ShowGA(IRecordGA recordGA, string url)
        {
            recordGA.HideRecordAsync(url);
        }

        /// <summary>
        /// 加载软件启动Tracking
        /// </summary>
        /// <param name="recordGA">恢复GA</param>
        public void LaunchTracking(IRecordGA recordGA)
        {

            string url = "https://tracking.example/win-movie/mm-launch.php?en-from=mmm3.0-free";
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string appSettingKey = "launch_url";
            // If the key is present, its value replaces the default even when empty, and an empty
            // value then skips the send.
            if (config.AppSettings.Settings.AllKeys.Contains(appSettingKey))
            {
                url = config.AppSettings.Settings[appSettingKey].Value;
            }
            // A null recorder or an empty address means nothing is sent.
            if (!string.IsNullOrEmpty(url) && recordGA != null)
                recordGA.HideRecordAsync(url);
        }
    }
}

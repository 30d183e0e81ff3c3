/*
 * Stores the export count as decimal text. GetExportNum reads and parses the file on each call,
 * and SetExportNum overwrites it and logs the new value.
 */
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.ProjectService.Storage.Repostories;

namespace SelneTro.ElementsManager.Impl
{
    /// <summary>Keeps the export count in the cache folder (SecurityRole.dat); a missing or unreadable file counts none.</summary>
    public class SecurityRoleManager : ISecurityRole
    {
        private readonly ILog _log;

        public SecurityRoleManager(ILog log)
        {
            _log = log;
        }

        private static string FilePath => Path.Combine(PathUtils.CachePath, "SecurityRole.dat");

        public int GetExportNum()
        {
            // TryParse leaves num at 0 on failure: a missing file passes null, and text such as
            // "12x" also gives 0, while "12" gives 12.
            int.TryParse(File.Exists(FilePath) ? File.ReadAllText(FilePath) : null, out int num);
            return num;
        }

        public void SetExportNum(int num)
        {
            File.WriteAllText(FilePath, num.ToString());
            _log.Log(LogType.INFO, "export count " + num);
        }
    }
}

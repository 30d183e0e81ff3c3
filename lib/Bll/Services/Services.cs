using System;
using System.Collections.Generic;
using System.IO;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Bll.Services
{
    public class LabelledValue<T>
    {
        public LabelledValue(string label, T value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; }
        public T Value { get; }
    }

    /// <summary>The colour LUTs a clip can use: "None" first, then each .cube file of the LUT folder beside the program (label: file name, value: path).</summary>
    public static class CubeLUTFilesService
    {
        public const string None = "None";

        public static Dictionary<string, string> GetCache()
        {
            var cache = new Dictionary<string, string>();
            GetLutsCache().ForEach(t => cache[t.Label] = t.Value);
            return cache;
        }

        public static List<LabelledValue<string>> GetLutsCache()
        {
            var luts = new List<LabelledValue<string>> { new LabelledValue<string>(None, None) };
            string folder = Path.Combine(PathUtils.AppPath, "LUT");
            if (Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(folder, "*.cube"))
                    luts.Add(new LabelledValue<string>(Path.GetFileNameWithoutExtension(file), file));
            return luts;
        }
    }

    public static class UserPreferencesService
    {
        public static bool ShowAD { get; set; }
    }

    public static class HelpMediaService
    {
        private const string FirstRunMark = "FirstRun.mark";

        /// <summary>True on the first start: the mark file in the cache folder does not exist yet (it is written now).</summary>
        public static bool IsFirstRun()
        {
            string mark = Path.Combine(PathUtils.CachePath, FirstRunMark);
            if (File.Exists(mark))
            {
                return false;
            }
            Directory.CreateDirectory(PathUtils.CachePath);
            File.WriteAllText(mark, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            return true;
        }
    }

    /// <summary>Start-up check for crash dumps (*.dmp) left in the report and log folders. There is no dump server, so found dumps are logged.</summary>
    public class DMPService
    {
        private readonly ILog _log;
        private readonly IUserOperateData _userOperate;

        public DMPService(ILog log, IUserOperateData userOperate)
        {
            _log = log;
            _userOperate = userOperate;
        }

        public void StartupCheckLog()
        {
            foreach (string dir in new[] { PathUtils.RptFullPath, PathUtils.LogPath })
            {
                try
                {
                    if (!Directory.Exists(dir))
                    {
                        continue;
                    }
                    foreach (string dump in Directory.GetFiles(dir, "*.dmp", SearchOption.AllDirectories))
                    {
                        _log.Log(LogType.INFO, "dump file found: " + dump);
                    }
                }
                catch (Exception ex)
                {
                    _log.Log(LogType.ERROR, "dump check failed: " + dir, ex);
                }
            }
        }
    }
}

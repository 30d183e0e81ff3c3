using System;
using System.Collections.Generic;
using System.IO;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.ProjectXmlService
{
    public static class FileSystem
    {
        /// <summary>Copies every file and sub-folder of sourcePath into destPath, overwriting what is there. A missing source is logged and skipped.</summary>
        public static void CopyFolder(string sourcePath, string destPath, ILog log)
        {
            if (!Directory.Exists(sourcePath))
            {
                log?.Log(LogType.WARN, "copy folder: source not found " + sourcePath);
                return;
            }
            Directory.CreateDirectory(destPath);
            foreach (string file in Directory.GetFiles(sourcePath))
            {
                CopyToFile(new FileInfo(file), Path.Combine(destPath, Path.GetFileName(file)), true, log);
            }
            foreach (string dir in Directory.GetDirectories(sourcePath))
            {
                CopyFolder(dir, Path.Combine(destPath, Path.GetFileName(dir)), log);
            }
        }

        /// <summary>Copies one file; a failure (e.g. the target is in use) is logged, not thrown.</summary>
        public static void CopyToFile(FileInfo source, string destFile, bool overwrite, ILog log)
        {
            try
            {
                string dir = Path.GetDirectoryName(destFile);
                if (!string.IsNullOrEmpty(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                source.CopyTo(destFile, overwrite);
            }
            catch (Exception ex)
            {
                log?.Log(LogType.ERROR, "copy file failed: " + source.FullName + " -> " + destFile, ex);
            }
        }
    }

    /// <summary>Two files are equal when name and length match (their folders may differ).</summary>
    public class FileCompare : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo x, FileInfo y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;
            return string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase) && x.Length == y.Length;
        }

        public int GetHashCode(FileInfo obj) => (obj.Name.ToLowerInvariant() + obj.Length).GetHashCode();
    }
}

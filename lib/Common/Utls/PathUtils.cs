/*
 * Gives the program's folder paths, each built from the program folder or the cache folder. Every
 * folder is created on disk each time its property is read. CachePath reads the CachePath app
 * setting, expands environment variables in it, and falls back to a SelneTro folder under local
 * application data. DeleteTempXmlFile clears xml files from the cache temp folder.
 */
using System;
using System.Configuration;
using System.IO;

namespace SelneTro.Common.Utls
{
    /// <summary>
    /// Folders of the program: *AppPath ones lie under the program folder (shipped data),
    /// the others under the cache folder (setting CachePath, relative to the program folder; default LocalApplicationData/SelneTro).
    /// Each folder is created when first asked for.
    /// </summary>
    public static class PathUtils
    {
        public static string AppPath => AppDomain.CurrentDomain.BaseDirectory;

        public static string CachePath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["CachePath"];
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SelneTro");
                // Path.Combine drops AppPath when the expanded path is rooted. An absolute setting
                // such as %TEMP%\Cache is used as it is, while a relative one like Cache becomes
                // AppPath\Cache.
                return Folder(AppPath, Environment.ExpandEnvironmentVariables(path));
            }
        }

        /// <summary>
        /// Each read rebuilds CachePath, creating the cache folder, and then creates the Log folder
        /// inside it, so the caller gets a folder that exists at that moment.
        /// </summary>
        public static string LogPath => Folder(CachePath, "Log");
        public static string RptFullPath => Folder(CachePath, "Rpt");
        public static string ThumbCachePath => Folder(CachePath, "Thumb");
        public static string RecentProjectsCachePath => Folder(CachePath, "RecentProjects");
        public static string ProjectsCachePath => Folder(CachePath, "Projects");
        public static string LocalConfigsPath => Folder(CachePath, "Configs");
        public static string ConfigAppPath => Folder(AppPath, "Configs");
        public static string TplMaterialAppPath => Folder(AppPath, "TplMaterial");
        public static string TplMaterialCachPath => Folder(CachePath, "TplMaterial");
        public static string TempFilesAppPath => Folder(AppPath, "TempFiles");
        public static string TempFilesCachPath => Folder(CachePath, "TempFiles");
        public static string PhotoalbumAppPath => Folder(AppPath, "Photoalbum");
        public static string PhotoalbumCachePath => Folder(CachePath, "Photoalbum");
        public static string ResCacheAppPath => Folder(AppPath, "ResCache");
        public static string ResCachePath => Folder(CachePath, "ResCache");
        public static string PasCheckAppPath => Folder(AppPath, "PasCheck");
        public static string PasCheckCachePath => Folder(CachePath, "PasCheck");

        /// <summary>Deletes the temporary project xml files left in the temp folder.</summary>
        public static void DeleteTempXmlFile()
        {
            // Only the top level of the folder is searched. A file that cannot be deleted throws,
            // and any files after it are left in place.
            foreach (string file in Directory.GetFiles(TempFilesCachPath, "*.xml"))
                File.Delete(file);
        }

        private static string Folder(params string[] parts)
        {
            string path = Path.Combine(parts);
            // CreateDirectory does nothing when the folder already exists, and it creates any
            // missing parent folders as well.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}

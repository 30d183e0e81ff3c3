/*
 * Prepares file resources at startup. Four bundled folders are copied into their cache locations.
 * The registration helper folder is copied only when its file set differs from the cached copy,
 * and its config file is copied again whenever the two MD5 hashes differ. Other members upload
 * dump files through DMPService and delete temporary XML files through PathUtils.
 */
using System.IO;
using System.Linq;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.ProjectXmlService;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// 软件客户端资源控制器
    /// CreateTime: 2016-03-03 14:26:53
    /// </summary>
    internal class FileResourceController
    {
        public FileResourceController()
        {
        }

        /// <summary>
        /// 初始化缓存资源
        /// </summary>
        /// <param name="logger">日志</param>
        internal void InitCacheResource(ILog logger)
        {
            // Each pair copies an application folder into its cache counterpart, in this order.
            FileSystem.CopyFolder(PathUtils.TplMaterialAppPath, PathUtils.TplMaterialCachPath, logger);
            FileSystem.CopyFolder(PathUtils.TempFilesAppPath, PathUtils.TempFilesCachPath, logger);
            FileSystem.CopyFolder(PathUtils.PhotoalbumAppPath, PathUtils.PhotoalbumCachePath, logger);
            FileSystem.CopyFolder(PathUtils.ResCacheAppPath, PathUtils.ResCachePath, logger);
        }

        /// <summary>
        /// 初始化注册相关资源
        /// </summary>
        /// <param name="logger">日志</param>
        internal void InitRegisterResource(ILog logger)
        {
            var pasCheckDesPath = PathUtils.PasCheckCachePath;
            // Copies the whole folder only when CheckRegisterReleationFiles reports a difference
            // or fails.
            if (CheckRegisterReleationFiles(PathUtils.PasCheckAppPath, pasCheckDesPath))
            {
                FileSystem.CopyFolder(PathUtils.PasCheckAppPath, pasCheckDesPath, logger);
            }
            var srcConfigFilePath = Path.Combine(PathUtils.PasCheckAppPath, "SelneTro.PasCheck.exe.config");
            var desConfigFilePath = Path.Combine(pasCheckDesPath, "SelneTro.PasCheck.exe.config");

            // Compared even after a folder copy, so a changed config still gets overwritten with
            // the application's version.
            string srcMd5 = MD5Utl.GetFileMd5(srcConfigFilePath);
            string desMd5 = MD5Utl.GetFileMd5(desConfigFilePath);
            if (srcMd5 != desMd5)
            {
                FileSystem.CopyToFile(new FileInfo(srcConfigFilePath), desConfigFilePath, true, logger);
                logger.Log(LogType.INFO, "copy SelneTro.PasCheck.exe.config ");
            }
        }

        /// <summary>
        /// 上传dump文件
        /// </summary>
        /// <param name="logger">日志</param>
        /// <param name="userOperate">userOperateData</param>
        internal void UploadDumpFile(ILog logger, IUserOperateData userOperate)
        {
            var dmp = new DMPService(logger, userOperate);
            dmp.StartupCheckLog();
        }

        internal void DeleteTempXmlFile()
        {
            PathUtils.DeleteTempXmlFile();
        }

        /// <summary>
        /// Returns true when the destination should be refreshed from the source.
        /// </summary>
        private bool CheckRegisterReleationFiles(string srcDirPath, string desDirPath)
        {
            // Starts as true, so any exception, such as a missing destination folder, leads to a
            // copy.
            bool isNeedCopy = true;
            try
            {
                var srcDir = new DirectoryInfo(srcDirPath);
                FileInfo[] srcFiles = srcDir.GetFiles("*", SearchOption.AllDirectories);
                var desDir = new DirectoryInfo(desDirPath);
                var destFiles = desDir.GetFiles("*", SearchOption.AllDirectories).ToList();
                // Destination files ending in .ini or .key are left out of the comparison. For
                // example, three source files against the same three plus settings.ini compares
                // three with three.
                destFiles.RemoveAll(t => t.Extension.Equals(".ini") || t.Extension.Equals(".key"));
                var cmp = new FileCompare();
                // SequenceEqual compares pairwise in enumeration order using FileCompare, so a
                // different count or order counts as a difference.
                isNeedCopy = !srcFiles.SequenceEqual(destFiles, cmp);
            }
            catch (System.Exception)
            {
            }
            return isNeedCopy;
        }
    }
}

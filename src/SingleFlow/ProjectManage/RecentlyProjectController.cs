/*
 * Builds the recent project list and runs the open-project file dialog. GetRecentlyData takes up
 * to twelve recent entries, checks each one, and points each thumbnail at a file that exists.
 * OpenProjectFile asks the user for a single project or template file.
 */
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.ProjectManage
{
    internal class RecentlyProjectController : IDisposable
    {
        internal RecentlyProjectController()
        {
        }

        /// <summary>
        /// 获取最近打开的项目信息
        /// </summary>
        internal List<RecentProjectModel> GetRecentlyData()
        {
            var defultImagePath = Path.Combine(PathUtils.AppPath, "Images/defult/Photos_of_damaged.png");
            // Twelve entries are requested. A null result becomes an empty list, so callers always
            // get a list.
            var topRecent =  GetService<IRecentProject>().GetTopN(12);
            if (topRecent == null)
            {
                topRecent = new List<RecentProjectModel>();
            }
            //框架提供兜底调用方，无需把过滤任务交给UI层
            foreach (var item in topRecent)
            {
                // Each entry is checked here, before the list is returned.
                item.VerifyCanUse();

                string displayImgPath = item.DisplayImg;
                // DisplayImg is treated as a path under the cache folder: "a.png" present in the
                // cache becomes its full cache path. An empty value or a missing file falls back
                // to the bundled default image.
                displayImgPath = !string.IsNullOrEmpty(displayImgPath) && File.Exists(Path.Combine(PathUtils.CachePath, displayImgPath)) ? Path.Combine(PathUtils.CachePath, displayImgPath) : defultImagePath;
                item.DisplayImg = displayImgPath;
            }
            return topRecent;
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        internal string OpenProjectFile()
        {
            // One filter entry lists both .mmm and .tpl files.
            var filter = "(Project File)|*.mmm"+";"+ "*.tpl";
            List<string> selectFiles = GetService<IFileOpration>().GetFilesByCommDialog(filter, false);
            // No selection, a null result or more than one file gives an empty string. Otherwise
            // the single chosen path is returned.
            if (selectFiles == null || selectFiles.Count != 1 )
            {
                return string.Empty;
            }
            return selectFiles.FirstOrDefault();
        }

        private T GetService<T>()
        {
            return Application.Current.GetService<T>();
        }

        public void Dispose()
        {
        }
    }

}

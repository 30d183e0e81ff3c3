/*
 * Opens project files through the IProjectManager resolved from the application and tells template
 * projects apart by file extension. A private helper can also deserialize a project file with the
 * split-file XML serializer.
 */
using SelneTro.Common;
using SelneTro.Common.Factory;
using SelneTro.Common.Model;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.ProjectManagementModel;
using System;
using System.IO;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.ProjectManage
{
    internal class ProjectManageController : IDisposable
    {
        private IProjectManager _ProjectManage;
        private ILog _Logger;

        internal ProjectManageController()
        {
            // Both services are resolved once, at construction, and kept for the controller's
            // lifetime.
            _ProjectManage = GetService<IProjectManager>();
            _Logger = GetService<ILog>();
        }

        /// <summary>
        /// 打开项目
        /// </summary>
        /// <param name="projectFile"></param>
        /// <returns></returns>
        internal ProjectManagementModel OpenProject(string projectFile)
        {
            // The manager is called with null as its second argument.
            return _ProjectManage.OpenProject(projectFile,null);
        }

        /// <summary>
        /// 校验是模板项目
        /// </summary>
        /// <param name="projectFile"></param>
        /// <returns></returns>
        internal bool CheckTemplateProject(string projectFile)
        {
            // Case-insensitive check, so "demo.TPL" counts as a template and "demo.mmm" does not.
            // A null path makes GetExtension return null, and Equals then throws.
            string ext = Path.GetExtension(projectFile);
            var extFlag = ".tpl";
            return ext.Equals(extFlag, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取反序列化后的数据
        /// </summary>
        /// <param name="projectFile"></param>
        /// <returns></returns>
        private ProjectManagementModel GetProjectModel(string projectFile)
        {
            return SerializerFactory
                 .GetSerilizer(SerializerProviderType.XmlSplitFileSerilizer, _Logger)
                 .DeSerialize<ProjectManagementModel>(projectFile);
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

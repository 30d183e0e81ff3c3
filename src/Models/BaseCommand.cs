/*
 * Base class for undoable commands. Subclasses implement Execute and UnExecute, which return a
 * CommandModel, plus the two after-execution hooks. The constructor resolves the logger, project
 * manager, user-operation and GA services once from the application's service container and keeps
 * them in fields for subclasses. Commands should therefore be created only after that container is
 * built. BeginTransaction, EndTransaction and Dispose do nothing here, so batching relies on
 * IsBatchUpdate and whatever subclasses add.
 */
using System;
using System.Windows;

using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.GAService.ITF;
using SelneTro.Infrastructure.Interfaces;

namespace SelneTro.Bridge.Models
{
    /// <summary>
    /// 基础命令类
    /// CreateTime: 2016-03-03 14:26:53
    /// </summary>
    internal abstract class BaseCommand : IExecuteCommand, IDisposable
    {
        /// <summary>
        /// Set once in the constructor and shared with subclasses; nothing here reassigns these
        /// fields.
        /// </summary>
        protected ILog _logger;
        protected IUserOperateData _userOperate;
        protected IGAService _gAService;
        /// <summary>
        /// Private, so subclasses reach the project only through ProjectID and RefreshProject.
        /// </summary>
        private IProjectManager _projectManager;

        /// <summary>
        /// 执行命令后的行为
        /// </summary>
        public abstract void AfterExecuteCmd();

        /// <summary>
        /// C++执行成功后的行为
        /// </summary>
        /// <param name="msg">消息模型</param>
        public abstract void AfterCPPCmd(string msg);

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <returns>命令模型</returns>
        public abstract CommandModel Execute();

        /// <summary>
        /// 取消命令
        /// </summary>
        /// <returns>命令模型</returns>
        public abstract CommandModel UnExecute();

        /// <summary>
        /// 撤消重做批量更新判断用
        /// </summary>
        public bool IsBatchUpdate { get; set; }

        /// <summary>
        /// Id of the project the project manager currently holds, read on every access rather than
        /// cached.
        /// </summary>
        protected string ProjectID
        {
            get
            {
                // If the container had no project manager, this yields null instead of throwing.
                if (_projectManager != null)
                {
                    return this._projectManager.CurrentProject.Id;
                }
                return null;
            }
        }

        /// <summary>
        /// 类型构造器
        /// </summary>
        public BaseCommand()
        {
            // 初始化日志服务
            this._logger = Application.Current.GetService<ILog>();

            // 初始化项目管理器
            this._projectManager = Application.Current.GetService<IProjectManager>();

            // 初始化用户操作服务
            this._userOperate = Application.Current.GetService<IUserOperateData>();

            // 初始化GA服务
            this._gAService = Application.Current.GetService<IGAService>();
        }

        /// <summary>
        /// 通知软件发生了变化
        /// </summary>
        protected void RefreshProject()
        {
            // Marks the current project as modified; unlike ProjectID, this does not guard against
            // a missing project manager.
            this._projectManager.Changed = true;
        }

        /// <summary>
        /// 开始事务处理
        /// </summary>
        public void BeginTransaction()
        {
        }

        /// <summary>
        /// Virtual so subclasses can release their own resources; the base has nothing to release.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// 结束事务处理
        /// </summary>
        public void EndTransaction()
        {
        }
    }
}

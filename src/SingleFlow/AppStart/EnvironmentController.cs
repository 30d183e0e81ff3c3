/*
 * Startup helpers for the process environment. They set the working directory to the application
 * folder and start multicore JIT profiling into the cache path. They also force the "en" culture
 * on the current thread and on threads created later. A named mutex enforces a single running
 * instance: a second instance tries to bring the first to the front and exits. On first run the
 * advertisement flag is turned on. CheckOpenGLVersion asks the native process, over the resource
 * port, for OpenGL information and deserializes the JSON reply, returning null on any failure.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Threading;
using System.Windows;
using SelneTro.Bll.Services;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.Models;
using SelneTro.Models.DTO.System.Resp;
using Newtonsoft.Json;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// 环境控制器
    /// Version: v1.0.0
    /// CreateTime: 2016-01-12 18:16:11
    /// </summary>
    internal class EnvironmentController
    {
        /// <summary>
        /// Static so the mutex stays referenced for the process lifetime; if it were collected, the
        /// single-instance check would stop holding.
        /// </summary>
        private static Mutex _Mutex;

        /// <summary>
        /// 设置当前环境
        /// </summary>
        internal void SetCurrentEnvironment()
        {
            // BaseDirectory ends with a separator, so GetDirectoryName only strips it, e.g.
            // "C:\App\" becomes "C:\App".
            Environment.CurrentDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);

            ProfileOptimization.SetProfileRoot(PathUtils.CachePath);
            // Records startup JIT activity in the profile file and replays it on later launches.
            ProfileOptimization.StartProfile("Startup.Profile");
        }

        /// <summary>
        /// 设置当前文化信息
        /// </summary>
        internal void SetCurrentCultureInfo()
        {
            CultureInfo ti = new CultureInfo("en");

            Thread.CurrentThread.CurrentCulture = ti;
            Thread.CurrentThread.CurrentUICulture = ti;

            // The defaults cover threads created after this point, which the two lines above do
            // not.
            CultureInfo.DefaultThreadCurrentCulture = ti;
            CultureInfo.DefaultThreadCurrentUICulture = ti;
        }

        /// <summary>
        /// 检查是否已经运行该应用
        /// </summary>
        internal void CheckSoftwareRunStatus()
        {
            string ls_appName = Process.GetCurrentProcess().ProcessName;

            // The mutex name is the process name, so any process with the same executable name
            // counts as running.
            if (CheckRunning(ls_appName))
            {
                this.ActiveProcess(ls_appName);
                // Exit code 0 ends this duplicate launch right after the existing window has been
                // activated.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 软件运行几次记录
        /// </summary>
        internal void CheckSoftwareRunNumber()
        {
            if (HelpMediaService.IsFirstRun())
            {
                UserPreferencesService.ShowAD = true;
            }
        }

        /// <summary>
        /// This will check given application name to see if it already is running…
        /// 检查是否运行
        /// </summary>
        /// <returns>true（在运行）否（没有运行）</returns>
        private bool CheckRunning(string appName)
        {
            // created is false when a mutex with this name already exists, which means another
            // instance holds it.
            _Mutex = new Mutex(true, appName, out bool created);
            return !created;
        }

        private void ActiveProcess(string processName)
        {
            // Activates the main window of the first process returned with the same name.
            var instance = Process.GetProcessesByName(processName);
            if (instance != null && instance.Length > 0)
            {
                // Any failure to switch windows is ignored, so the duplicate launch still exits.
                try
                {
                    //Give focus / Active
                    UnsafeMethodNative.SwitchToThisWindow(instance[0].MainWindowHandle, true);
                }
                catch (Exception)
                {
                }
            }
        }
        public CheckOpenGlInfoResp CheckOpenGLVersion(RequestEntity entity)
        {
            // 初始化应用程序服务池
            ILog logger = Application.Current.GetService<ILog>();
            
            try
            {
                var cpp = Application.Current.GetService<IPCContainer>();
                CommandModel cmd = cpp.BuildCommand(MovieCommand.GetOpenGLInfo, null, false);
                // 60000 is the timeout passed to Send.
                string cmdResult = cpp.Send(EPort.ResourcePort, cmd, 60000);
                logger.Log(LogFactory.LogType.INFO, $"check opengl version result:{cmdResult}");
                var returnObj = JsonConvert.DeserializeObject<CheckOpenGlInfoResp>(cmdResult);
                return returnObj;
            }
            catch (Exception ex)
            {
                logger.Log(LogFactory.LogType.ERROR, "check opengl version error.", ex);
                // Null is returned for send failures and for JSON that cannot be deserialized
                // alike; callers must check for null.
                return null;
            }
        }
    }
}

/*
 * Drives application start-up: it prepares the process environment, starts background resource
 * tasks, then launches the external service processes and waits until services, resources, online
 * registration and hardware information are ready. Callers need InitRunEnvironment, then
 * StartResourceTask, then InitSoftwareParamter, because the last one waits on the three tasks the
 * second stores in fields. GetCheckOnlineResult and StopAllCppProcess are meaningful only after
 * InitSoftwareParamter has run. Services come from the DataServiceController, and the
 * CommunicationController created during start-up holds the service and hardware tasks until
 * Dispose or Exit.
 */
using SelneTro.Bll.Interfaces;
using SelneTro.Common.Utls;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.DTO.System.Resp;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// 应用程序启动准备控制器
    /// </summary>
    internal class AppStartController : IDisposable
    {
        /// <summary>
        /// Supplies every service this class resolves, and in InitSoftwareParamter it also supplies
        /// the service collection handed to the caller's registration action.
        /// </summary>
        private DataServiceController _DataController;
        private FileResourceController _FileController;
        /// <summary>
        /// Stays null until InitSoftwareParamter runs. Dispose tolerates that; StopAllCppProcess
        /// does not.
        /// </summary>
        private CommunicationController _communacation;

        /// <summary>
        /// Used only by CheckOpenGLVersion; InitRunEnvironment works with its own separate
        /// instance.
        /// </summary>
        private readonly EnvironmentController _environmentController;

        /// <summary>
        /// 缓存资源初始化任务
        /// </summary>
        private Task _CacheResourceTask;
        /// <summary>
        /// 注册资源初始化任务
        /// </summary>
        private Task _RegisterResourceTask;
        /// <summary>
        /// dump文件创建任务
        /// </summary>
        private Task _DumpResourceTask;

        /// <summary>
        /// Written on a thread-pool thread by StartCheckOnline and read through
        /// GetCheckOnlineResult. InitSoftwareParamter waits for that task, so callers that run
        /// after it see the final value.
        /// </summary>
        private string _CheckOnlineResult;

        public AppStartController()
        {
            _DataController = new DataServiceController();
            _FileController = new FileResourceController();
            _environmentController = new EnvironmentController();
        }

        /// <summary>
        /// 初始化应用程序运行环境【token】
        /// </summary>
        public void InitRunEnvironment()
        {
            ILog logger = _DataController.GetService<ILog>();
            // The run status is checked before the version is logged, and environment and culture
            // are set before the run count is checked.
            EnvironmentController environment = new EnvironmentController();
            environment.CheckSoftwareRunStatus();
            RecordVersion(logger);
            environment.SetCurrentEnvironment();
            environment.SetCurrentCultureInfo();
            environment.CheckSoftwareRunNumber();

            logger.Log(LogType.INF, "system environment init complete.");
        }

        /// <summary>
        /// 开启资源文件处理任务【token】
        /// </summary>
        public void StartResourceTask()
        {
            ILog logger = _DataController.GetService<ILog>();

            IUserOperateData userOperate = _DataController.GetService<IUserOperateData>();

            //异步缓存资源目录
            _CacheResourceTask = Task.Run(() =>
            {
                _FileController.InitCacheResource(logger);
            });

            //异步响应资源目录
            _RegisterResourceTask = Task.Run(() =>
            {
                _FileController.InitRegisterResource(logger);
            });

            //异步dump任务
            _DumpResourceTask = Task.Run(() =>
            {
                // Temp XML cleanup finishes before the dump upload starts, because both run in
                // this one task.
                _FileController.DeleteTempXmlFile();
                _FileController.UploadDumpFile(logger, userOperate);
            });

            IAdMessageService messageService = _DataController.GetService<IAdMessageService>();
            // The message service is optional; if it is not registered, the null-conditional call
            // skips loading.
            messageService?.LoadMessage();

            IRecordGA recordGA = _DataController.GetService<IRecordGA>();
            // Launch tracking runs synchronously on the calling thread after the background tasks
            // have been started.
            RecordGAController gaController = new RecordGAController();
            gaController.LaunchTracking(recordGA);
            logger.Log(LogType.INF, "start resource init task.");
        }

        /// <summary>
        /// 实例化服务【token】
        /// </summary>
        /// <param name="serviceRegisterAction"></param>
        /// <returns></returns>
        public bool InitSoftwareParamter(Action<IServiceCollection> serviceRegisterAction)
        {
            ILog logger = _DataController.GetService<ILog>();

            #region 线上素材初始化

            IRunRecordService runRecordService = _DataController.GetService<IRunRecordService>();
            // Paired with RecordRunEnd at the end of the method; if any wait in between throws,
            // the end record is not written.
            runRecordService.RecordRunStart();


            IPCContainer IPCContainer = _DataController.GetService<IPCContainer>();
            _communacation = new CommunicationController(IPCContainer);

            OnlineResouceController onlineResource = new OnlineResouceController();
            // Running server processes are killed before the new services start, so the starts
            // below don't run alongside old instances.
            _communacation.KillService(logger);
            _communacation.StartService();
            _communacation.StartHardware();

            //线上素材初始化
            IElementsService elementsService = _DataController.GetService<IElementsService>();
            // Online resource loading starts now and is awaited only at the very end; a null task
            // is tolerated there.
            Task task = onlineResource.LoadOnlineResource(elementsService);
            logger.Log(LogType.INF, "start sync online resource.");

            #endregion

            // Only the register-resource task must finish before the online check; the cache and
            // dump tasks keep running.
            Task.WaitAll(_RegisterResourceTask);

            //获取线上注册能用信息
            Task checkOnlineTask = StartCheckOnline();
            logger.Log(LogType.INF, "start register online task.");

            // Blocks until the check finishes, so _CheckOnlineResult is set before anything later
            // reads it.
            checkOnlineTask.Wait();
            logger.Log(LogType.INF, "end register online task.");

            // The caller's registration action runs on the service collection while the service
            // wait below proceeds; a null action just completes the task.
            Task serviceRegisterTask = Task.Run(() =>
            {
                serviceRegisterAction?.Invoke(_DataController.ServiceCollection);
            });

            logger.Log(LogType.INF, "start wait service completed.");
            // This is the method's return value. It is false if the three service starts don't all
            // finish within 120 seconds.
            bool cppResult = _communacation.WaitServiceComplete();
            logger.Log(LogType.INF, "service run complete.");

            Task.WaitAll(_CacheResourceTask, _DumpResourceTask);
            logger.Log(LogType.INF, "cache resource init complete.");
            logger.Log(LogType.INF, "register resource init complete.");
            logger.Log(LogType.INF, "register checkonline task complete.");

            // Returns after at most 10 seconds, whether or not hardware loading has finished.
            _communacation.WaitHardwareComplete();
            Task.WaitAll(serviceRegisterTask);
            logger.Log(LogType.INF, "get hardware information complete.");

            // The online resource load is the last thing awaited, so the end record below covers
            // the whole start-up.
            task?.Wait();
            runRecordService.RecordRunEnd();

            return cppResult;
        }

        /// <summary>
        /// Returns null until the check task has run, and the check's out value after that.
        /// </summary>
        public string GetCheckOnlineResult() => _CheckOnlineResult;

        /// <summary>
        /// 停止所有c++进程
        /// </summary>
        public void StopAllCppProcess()
        {
            _communacation.StopAllCppProcess();
        }

        /// <summary>
        /// 订阅checkonline事件
        /// </summary>
        private Task StartCheckOnline()
        {
            return Task.Run(() =>
            {
                string result = string.Empty;
                // If no IRegister is registered, the call is skipped and the result keeps its
                // initial value.
                _DataController.GetService<SelneTro.Permission.IRegister>()?.CheckingOnline(out result);
                _CheckOnlineResult = result;
            });
        }

        private void RecordVersion(ILog logger)
        {
            // Application.ResourceAssembly is the WPF assembly that holds the application's
            // resources, so this logs that assembly's file and product versions.
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location);
            logger.Log(LogType.INF, "file version:" + fileVersion.FileVersion + " product version:" + fileVersion.ProductVersion);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Only the communication controller is released; the data and file controllers are
            // left as they are.
            _communacation?.Dispose();
        }

        /// <summary>
        /// 检查OpenGL版本信息
        /// </summary>
        /// <returns></returns>
        public CheckOpenGlInfoResp CheckOpenGLVersion(RequestEntity entity)
        {
            return _environmentController.CheckOpenGLVersion(entity);
        }

        /// <summary>
        /// 启动指定端口的c++服务
        /// </summary>
        public void StartService(Communication.EPort port)
        {
            // Goes straight to the container rather than through CommunicationController, so it
            // does not depend on InitSoftwareParamter having run.
            _DataController.GetService<IPCContainer>().Start(port);
        }

        /// <summary>
        /// 停止指定端口的c++服务
        /// </summary>
        public void StopService(Communication.EPort port)
        {
            _DataController.GetService<IPCContainer>().Stop(port);
        }

        /// <summary>
        /// 退出：停止所有c++进程并释放资源
        /// </summary>
        public void Exit()
        {
            // Stops processes through the container taken from the service provider, so it works
            // even if no CommunicationController was created. The exit message is logged last,
            // after disposal.
            _DataController.GetService<IPCContainer>()?.StopAll();
            Dispose();
            _DataController.GetService<ILog>()?.Log(LogType.INF, "application exit.");
        }
    }
}

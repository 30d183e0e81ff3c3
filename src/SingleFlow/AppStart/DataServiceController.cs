/*
 * Builds the application's dependency-injection host. The constructor passes InitService to
 * Host.CreateBuilder as the callback that fills the service collection, and GetService later
 * resolves from the built host's ServiceContext. InitService creates one logger first and hands
 * that same instance to nearly every service constructed after it. It also registers the IPC
 * container and then calls LoadService for the rest. The order of construction matters: later
 * objects such as the project manager, GA service and free rule take earlier instances (file
 * operation, IPC container, product register, record GA, security role) as constructor arguments,
 * so they share state.
 */
using System.Configuration;
using SelneTro.AdvertService;
using SelneTro.AutoTaskService;
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.Bll.Interfaces;
using SelneTro.Bll.Services;
using SelneTro.Bll.UndoRedo;
using SelneTro.Communication;
using SelneTro.Communication.Impl;
using SelneTro.Communication.ITF;
using SelneTro.Common.Utls;
using SelneTro.DataCache;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.ElementsManager.Impl;
using SelneTro.FFmpeg.ITF;
using SelneTro.FFmpeg.Impl;
using SelneTro.GAService.Impl;
using SelneTro.GAService.ITF;
using SelneTro.GuideService;
using SelneTro.GuideService.Interfaces;
using SelneTro.Infrastructure.Interfaces;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.LogFactory.Impl.Log4Net;
using SelneTro.Permission;
using SelneTro.ProjectService;
using SelneTro.ProjectService.Storage;
using SelneTro.ProjectService.Storage.Repostories;
using SelneTro.ProjectXmlService;
using SelneTro.RatioService;

namespace SelneTro.Bridge.SingleFlow.AppStart
{
    /// <summary>
    /// 数据服务控制器
    /// CreateTime: 2016-03-03 14:26:53
    /// </summary>
    internal class DataServiceController
    {
        /// <summary>
        /// Holds the host created in the constructor; all service resolution goes through it.
        /// </summary>
        private HostBuilder _HostBuilder;
        /// <summary>
        /// Captured inside InitService, so it stays null until the host builder runs that callback.
        /// </summary>
        private IServiceCollection _ServiceCollection;

        /// <summary>
        /// IServiceCollection
        /// </summary>
        public IServiceCollection ServiceCollection
        {
            get
            {
                return _ServiceCollection;
            }
        }

        /// <summary>
        /// Building the host here means every service registered below exists as soon as the
        /// controller is constructed.
        /// </summary>
        public DataServiceController()
        {
            _HostBuilder = CreateBuilder();
        }

        /// <summary>
        /// 获取指定类型实例
        /// </summary>
        /// <typeparam name="T">实例类型</typeparam>
        /// <returns>指定类型实例</returns>
        public T GetService<T>()
        {
            // Resolves from the built host, not from _ServiceCollection, so registrations must be
            // complete before this is called.
            return _HostBuilder.ServiceContext.GetService<T>();
        }

        /// <summary>
        /// 构建一个HostBuilder对象
        /// </summary>
        /// <returns>HostBuilder对象</returns>
        private HostBuilder CreateBuilder()
        {
            // InitService is the callback that receives the collection to populate.
            return Host.CreateBuilder(InitService);
        }

        /// <summary>
        /// 初始化所有服务
        /// </summary>
        private void InitService(IServiceCollection services)
        {
            // Stored so callers can add registrations after startup through the ServiceCollection
            // property.
            _ServiceCollection = services;
            ILog logger = new Log4NetImpl(PathUtils.LogPath);
            services.AddSingleton<ILog>(logger);
            IUserOperateData userOp = new UserOperateDataService(logger);
            services.AddSingleton<IUserOperateData>(userOp);
            IRunRecordService runtimeRecordServ = new RunRecordService(logger);
            services.AddSingleton<IRunRecordService>(runtimeRecordServ);

            // The IsDeBug setting is passed through as a raw string; AppSettings.Get returns null
            // if the key is absent.
            IPCContainer cpp = new CPPContainer(logger, PathUtils.CachePath, ConfigurationManager.AppSettings.Get("IsDeBug"), PathUtils.AppPath, PathUtils.RptFullPath);
            services.AddSingleton<IPCContainer>(cpp);
            // FFmpeg gets the same IPC container instance that was just registered, so both talk
            // through one native channel.
            services.AddSingleton<IFFmpeg>(new FFmpegImpl(logger, cpp));

            //Add AutoTaskJob;
            services.AddSingleton<IAutoTaskJobService>(new AutoTaskJobService(10));

            LoadService(services, logger, userOp, cpp);
        }

        /// <summary>
        /// 加载服务
        /// </summary>
        private void LoadService(IServiceCollection services, ILog logger, IUserOperateData userOperate, IPCContainer pcContainer)
        {
            // 加载文件操作服务
            var fileOpr = new FileOprationImpl(logger, pcContainer);
            // The same file-operation instance is reused by the elements service and the project
            // manager below.
            services.AddSingleton<IFileOpration>(fileOpr);

            // 加载素材管理服务
            var elementSer = new ElementsServiceImpl(PathUtils.LocalConfigsPath, PathUtils.ConfigAppPath, logger, fileOpr);
            services.AddSingleton<IElementsService>(elementSer);
            services.AddSingleton<IMediaService>(new MediaService(logger));

            // 加载产品授权服务
            var prdReg = new ProductRegisterCommand(logger);
            // Kept in a local because the GA service below needs this exact instance.
            services.AddSingleton<IRegister>(prdReg);

            // 加载角度服务
            var rotateFlip = new RotateFlipStateManager();
            // The project manager receives this same instance, so rotation and flip state is
            // shared with anything that resolves IRotateFlipStateManager.
            services.AddSingleton<IRotateFlipStateManager>(rotateFlip);

            // 加载存储文件
            var recentRepository = new RecentProjectRepository(logger, PathUtils.RecentProjectsCachePath);
            services.AddSingleton<IRecentProject>(recentRepository);

            // 加载项目管理服务
            var manager = new ProjectManagerImpl(logger, userOperate, fileOpr, new ThumbManager(logger, PathUtils.ThumbCachePath), pcContainer, new VideoTemplateService(logger), rotateFlip);
            // The project manager gets its own ThumbManager instance, separate from the transient
            // IThumb registration further down.
            services.AddSingleton<IProjectManager>(manager);

            // 加载记录谷歌服务
            var recordGA = new RecordGAImpl(logger);
            services.AddSingleton<IRecordGA>(recordGA);
            // Combines the product register and record GA instances created above.
            services.AddSingleton<IGAService>(new GAServiceImpl(logger, prdReg, recordGA));

            // 加载新手指导
            services.AddSingleton<IGuideService>(new GuideServiceStartup());

            // 加载权限管理
            var securityRole = new SecurityRoleManager(logger);
            services.AddSingleton<ISecurityRole>(securityRole);
            services.AddSingleton<IBuyRule>(new BuyRuleImpl());
            // The free rule is built on the same security role instance registered as
            // ISecurityRole.
            services.AddSingleton<IFreeRule>(new FreeRuleImpl(securityRole));

            var templateRepository = new TemplateRepository(logger);
            services.AddSingleton<ITemplateRepository>(templateRepository);

            // Transient, so each resolution of IThumb creates a new ThumbManager that shares only
            // the logger and cache path.
            services.AddTransient<IThumb>(s => new ThumbManager(logger, PathUtils.ThumbCachePath));

            // 加载广告管理
            IAdMessageService adMessageService = new AdvertMessageService(logger);
            // The service type comes from the variable's declared type, IAdMessageService.
            services.AddSingleton(adMessageService);

            services.AddSingleton<IURControl>(new URControl(pcContainer));

            // This is the only registration here made by type mapping; the container creates
            // UserConfig instead of receiving a ready instance.
            services.AddSingleton<IUserConfig, UserConfig>();

            // Logged before the cache factory and the ratio, resolution and frame-rate services
            // are set up.
            logger.Log(LogType.INFO, "InitialService Complete");

            // The created object is not stored; it only receives the service collection.
            new CacheFactory(services);

            // These three are registered under the types their factory methods return.
            services.AddSingleton(AspectRatioConfigFactory.CreateInstance(logger));
            services.AddSingleton(ResolutionConverterFactory.CreateInstance());
            services.AddSingleton(FrameRateConverterFactory.CreateConverter(logger));
        }
    }
}

/*
 * Dispatches string-addressed requests to controller methods found by reflection. On first use of
 * the Instance singleton, the constructor scans this assembly for classes marked with
 * RouteAttribute, creates them in Order sequence and records each marked method under the key
 * "ControllerName.MethodRouteName". CallApi splits a request path into those two parts, finds the
 * controller instance and the method, and invokes the method with the request, turning failures
 * into 404 or 500 responses. CallApiAsync runs the same dispatch on the thread pool, and
 * OpenProject calls one controller directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using SelneTro.Bridge.FlowController;
using SelneTro.Bridge.FlowController.ProfessionalTrack;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Bridge
{
    public class Entry
    {
        private static Entry _entry;

        private static Object _lockObject = new Object();
        private ILog _logger;
        private Dictionary<string, BaseController> _dicController;
        private Dictionary<string, MethodInfo> _dicApiMethod;

        public static Entry Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two racing threads from both creating one.
                if (_entry == null)
                {
                    lock (_lockObject)
                    {
                        if (_entry == null)
                        {
                            Create();
                        }
                    }
                }
                return _entry;
            }
        }

        private static void Create()
        {
            _entry = new Entry();
        }
        /// <summary>
        /// Controller constructors run inside Init, before _entry is assigned, so they must not
        /// reach Entry.Instance; controllers resolve their siblings lazily instead. _logger is
        /// still null while Init runs.
        /// </summary>
        public Entry()
        {
            _dicController = new Dictionary<string, BaseController>();
            _dicApiMethod = new Dictionary<string, MethodInfo>();
            Init();
            _logger = System.Windows.Application.Current.GetService<ILog>();
        }

        internal BaseController GetController(string name)
        {
            BaseController controller;
            // An unknown name leaves controller null, and that null is what callers get back.
            _dicController.TryGetValue(name, out controller);
            return controller;
        }

        private void Init()
        {
            List<InitControllerEntity> lstController = FindControllers();
            CreateController(lstController);
        }

        private List<InitControllerEntity> FindControllers()
        {
            Type[] controllerTypes = GetType().Assembly.GetTypes();
            List<InitControllerEntity> lstControllerAttribute = new List<InitControllerEntity>();
            foreach (Type controllerItem in controllerTypes)
            {
                // Only a class-level attribute declared on the type itself counts, because inherit
                // is false.
                if (((object)controllerItem.GetCustomAttributes(typeof(RouteAttribute), false).FirstOrDefault() is RouteAttribute attribute))
                {
                    lstControllerAttribute.Add(new InitControllerEntity() { Name = attribute.Name, Order = attribute.Order, Type = controllerItem });
                }
            }
            // Lower Order values are created first, and the default is 1; OrderBy keeps the
            // GetTypes order among equal values.
            return lstControllerAttribute.OrderBy(t => t.Order).ToList();
        }

        private void CreateController(List<InitControllerEntity> lstController)
        {
            foreach (InitControllerEntity initController in lstController)
            {
                // This needs a parameterless constructor. A marked type that isn't a
                // BaseController is skipped along with its methods, and a repeated route name
                // overwrites the earlier controller.
                if (Activator.CreateInstance(initController.Type) is BaseController controller)
                {
                    _dicController[initController.Name] = controller;
                    FindControllerApi(initController);
                }
            }
        }

        private void FindControllerApi(InitControllerEntity entity)
        {
            // NonPublic is included so private handlers can be routed; static methods are not
            // scanned.
            MethodInfo[] methods = entity.Type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            foreach (MethodInfo method in methods)
            {
                if (((object)method.GetCustomAttributes(typeof(RouteAttribute)).FirstOrDefault() is RouteAttribute attribute))
                {
                    // For example, controller "PreivewEdit" with method route "GetImageByPosition"
                    // gives the key "PreivewEdit.GetImageByPosition".
                    _dicApiMethod[entity.Name + "." + attribute.Name] = method;
                }
            }
        }

        /// <summary>
        /// 非异步接口不能执行耗时操作
        /// </summary>
        public ResponseEntity CallApi(RequestEntity requestEntity)
        {
            // The response starts as 404, so every early return below means the route was not
            // found.
            ResponseEntity responseEntity = new ResponseEntity { Code = 404 };
            try
            {
                string path = requestEntity.Path;
                string[] paths = path.Split('.');
                // For example, "A.B" passes, while "A" or "A.B.C" returns 404.
                if (paths.Length != 2) return responseEntity;

                if (!_dicController.TryGetValue(paths[0], out BaseController baseController)) return responseEntity;

                // The full path is the key that FindControllerApi built, so this finds a method of
                // the controller named by paths[0].
                if (!_dicApiMethod.TryGetValue(requestEntity.Path, out MethodInfo method)) return responseEntity;

                // The handler must take exactly one parameter that accepts a RequestEntity, and a
                // return value that isn't a ResponseEntity yields null. Exceptions from inside the
                // handler arrive wrapped in TargetInvocationException, so Msg gets the wrapper's
                // message.
                return method.Invoke(baseController, new object[] { requestEntity }) as ResponseEntity;
            }
            catch (Exception ex)
            {
                responseEntity.Msg = ex.Message;
                responseEntity.Code = 500;
                _logger?.Log(LogFactory.LogType.Error, requestEntity?.Path, ex);
                return responseEntity;
            }
        }

        /// <summary>
        /// 线程池执行异步接口
        /// </summary>
        private Task<ResponseEntity> CallApiBackground(RequestEntity requestEntity)
        {
            // If Token is already cancelled, the task never runs CallApi and awaiting it throws;
            // once the task has started, cancellation is not observed.
            return Task.Run(() =>
            {
                return CallApi(requestEntity);
            }, requestEntity.Token);
        }

        /// <summary>
        /// UI线程执行异步接口
        /// </summary>
        public async Task<ResponseEntity> CallApiAsync(RequestEntity requestEntity)
        {
            // There is no ConfigureAwait, so the caller resumes on its captured context, such as
            // the UI thread.
            return await CallApiBackground(requestEntity);
        }

        public async Task<ResponseEntity> OpenProject(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity { Code = 404 };
            // This bypasses reflection dispatch and awaits the controller's own async OpenProject.
            if (!_dicController.TryGetValue("PTProject", out BaseController controller)) return responseEntity;
            responseEntity = await (controller as ProjectMergeController).OpenProject(requestEntity);
            return responseEntity;
        }
    }

    /// <summary>
    /// Holds one discovered controller's route name, order and type between FindControllers and
    /// CreateController.
    /// </summary>
    internal class InitControllerEntity
    {
        public string Name { get; set; }
        public int Order { get; set; }
        public Type Type { get; set; }
    }
}

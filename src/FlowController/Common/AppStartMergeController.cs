/*
 * Exposes the application start-up steps as routed request handlers. Each handler calls one method
 * on an AppStartController or a SystemController, both created in the constructor, and wraps the
 * outcome in a ResponseEntity. Most handlers set Code to 1 whatever happens. Only LoadingData and
 * GetCheckOnlineResult take the code from the result.
 */
using SelneTro.Communication;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.DependencyInjection;
using System;

namespace SelneTro.Bridge.FlowController.Common
{
    [Route(Name = "AppStart", Order = 0)] 
    internal class AppStartMergeController : BaseController
    {
        AppStartController _Controller;

        private readonly SystemController _systemController;

        /// <summary>
        /// Both helpers are built once per controller instance, so every routed call on the same
        /// instance reaches the same AppStartController and SystemController.
        /// </summary>
        public AppStartMergeController()
        {
            _Controller = new AppStartController();
            _systemController = new SystemController();
        }
        
        [Route(Name =nameof(InitRunEnvironment))]
        ResponseEntity InitRunEnvironment(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            _Controller.InitRunEnvironment();
            entity.Code = 1;
            return entity;
        }

        [Route(Name = nameof(StartResourceTask))]
        ResponseEntity StartResourceTask(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            _Controller.StartResourceTask();
            entity.Code = 1;
            return entity;
        }

        [Route(Name = nameof(LoadingData))]
        ResponseEntity LoadingData(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            // The `as` cast yields null when Data is not an Action<IServiceCollection>, and that
            // null is passed on unchanged.
            Action<IServiceCollection> action = requestEntity.Data as Action<IServiceCollection>;
            bool res = _Controller.InitSoftwareParamter(action);
            // Code mirrors the result and Data repeats it as a bool: success gives Code 1 and Data
            // true, failure gives Code 0 and Data false.
            entity.Code = res == true ? 1 : 0;
            entity.Data = res;
            return entity;
        }

        [Route(Name = "CheckOnlineResult")]
        ResponseEntity GetCheckOnlineResult(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            string data = _Controller.GetCheckOnlineResult();
            // The code is inverted against the payload. A null or empty string gives Code 1, while
            // any text, for example "x", gives Code 0 and is returned in Data.
            entity.Code = (string.IsNullOrEmpty(data)==true)?1:0;
            entity.Data = data;
            return entity;
        }

        [Route(Name = nameof(StopAllCppProcess))]
        ResponseEntity StopAllCppProcess(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            _Controller.StopAllCppProcess();
            entity.Code = 1;
            return entity;
        }

        [Route(Name = nameof(StartCppService))]
        ResponseEntity StartCppService(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            // Code is 1 even when Data is not an EPort, and in that case no service is started.
            entity.Code = 1;
            if(requestEntity.Data is EPort port)
            {
                _Controller.StartService(port);
            }
            
            return entity;
        }

        [Route(Name = nameof(StopCppService))]
        ResponseEntity StopCppService(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            // As in StartCppService, a non-EPort payload still returns Code 1 and stops nothing.
            entity.Code = 1;
            if (requestEntity.Data is EPort port)
            {
                _Controller.StopService(port);
            }
            return entity;
        }

        [Route(Name = nameof(CheckOpenGLVersion))]
        public ResponseEntity CheckOpenGLVersion(RequestEntity entity)
        {
            CheckOpenGlInfoResp Data = _systemController.CheckOpenGlVersion();
            return new ResponseEntity() { Data = Data, Code = 1 };
        }
        [Route(Name = nameof(Exit))]
        ResponseEntity Exit(RequestEntity entity)
        {
            _Controller.Exit();
            return new ResponseEntity() { Code = 1};
        }
    }
}

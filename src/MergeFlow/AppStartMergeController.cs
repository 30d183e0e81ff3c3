/*
 * Exposes application-start operations through the base class's string-keyed dispatch table. Each
 * handler calls one method on a single AppStartController and wraps the result in a
 * ResponseEntity. A request reaches a handler through CallApi, which selects it by the second
 * dot-separated part of the path. Only LoadingData and CheckOpenGlVersion read the request, and
 * most handlers report Code 1 once the call they delegate to returns.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.AppStart;
using SelneTro.DependencyInjection;
using SelneTro.Models.DTO.System.Resp;

namespace SelneTro.Bridge.MergeFlow
{
    internal class AppStartMergeController : BaseMergeController
    {
        private readonly AppStartController _Controller;

        /// <summary>
        /// The base constructor runs InitApi before _Controller is assigned here. This works
        /// because InitApi only stores method-group delegates, and _Controller is read later, when
        /// a handler is invoked.
        /// </summary>
        public AppStartMergeController()
        {
            _Controller = new AppStartController();
        }

        public override void InitApi()
        {
            // Callers send these keys, not the method names, so "CheckOnlineResult" reaches
            // GetCheckOnlineResult and "CheckOpenGLVersion" reaches CheckOpenGlVersion.
            _dicApi["InitRunEnvironment"] = InitRunEnvironment;
            _dicApi["StartResourceTask"] = StartResourceTask;
            _dicApi["LoadingData"] = LoadingData;
            _dicApi["CheckOnlineResult"] = GetCheckOnlineResult;
            _dicApi["StopAllCppProcess"] = StopAllCppProcess;
            _dicApi["CheckOpenGLVersion"] = CheckOpenGlVersion;
        }

        private ResponseEntity CheckOpenGlVersion(RequestEntity entity)
        {
            var res = new ResponseEntity();

            CheckOpenGlInfoResp openGl = _Controller.CheckOpenGLVersion(entity);

            res.Data = openGl;
            res.Code = 1;

            return res;
        }

        private ResponseEntity InitRunEnvironment(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();

            _Controller.InitRunEnvironment();

            res.Code = 1;
            return res;
        }

        private ResponseEntity StartResourceTask(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();

            _Controller.StartResourceTask();

            res.Code = 1;
            return res;
        }

        private ResponseEntity LoadingData(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();

            // The as cast gives null when Data is missing or of another type, and that null is
            // passed on unchanged.
            var configureServicesFunc = requestEntity.Data as Action<IServiceCollection>;

            var flag = _Controller.InitSoftwareParamter(configureServicesFunc);

            // Code and Data both follow the returned flag: true gives Code 1 and Data true, false
            // gives Code 0 and Data false.
            res.Code = flag ? 1 : 0;
            res.Data = flag;
            return res;
        }

        private ResponseEntity GetCheckOnlineResult(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();

            var guid = _Controller.GetCheckOnlineResult();

            // Code is 1 when the returned string is null or empty and 0 otherwise. For example, ""
            // gives Code 1, while any non-empty value gives Code 0 with that value in Data.
            res.Code = string.IsNullOrEmpty(guid) ? 1 : 0;
            res.Data = guid;

            return res;
        }

        private ResponseEntity StopAllCppProcess(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();

            _Controller.StopAllCppProcess();

            res.Code = 1;

            return res;
        }
    }
}

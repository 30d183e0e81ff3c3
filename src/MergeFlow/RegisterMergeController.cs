/*
 * Routes fifteen request keys to registration and usage-limit operations. These are split between
 * a RegisterController and a LimitRuleController that the constructor creates once and every call
 * then shares. Handlers that need input unpack RequestEntity.Data with a type check and call the
 * matching controller method only when the payload has the expected type; otherwise Code is never
 * set. Handlers without input always call through and set Code 1. Only IsRegister and
 * CheckingExpired put a result in Data. ResetOperate and CheckingExportComplete also have
 * parameterless public overloads for direct calls.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Routes;
using SelneTro.Bridge.SingleFlow.Register;
using SelneTro.Models.Model.RegisterModel;
using System.Windows.Controls;

namespace SelneTro.Bridge.MergeFlow
{
    /// <summary>
    /// 注册信息控制器
    /// </summary>
    internal class RegisterMergeController : BaseMergeController
    {
        /// <summary>
        /// Receives ten of the routed calls: IsRegister, RecordShowRegisterGA, CheckingExpired,
        /// GetMailUrl, ShowOnlineRegister, OnlineRegister, both activation calls, GetMachineCode
        /// and OfflineRegister.
        /// </summary>
        private RegisterController _RegisterController;
        /// <summary>
        /// Receives the other five: RegisterLimitEvent, CheckingExport, CheckingOperate,
        /// ResetOperate and CheckingExportComplete, so limit state lives in this one instance.
        /// </summary>
        private LimitRuleController _LimitController;
        public RegisterMergeController()
        {
            _RegisterController = new RegisterController();
            _LimitController = new LimitRuleController();
        }

        /// <summary>
        /// Each key is the exact string callers send and maps to the handler of the same name.
        /// </summary>
        public override void InitApi()
        {
            _dicApi["IsRegister"] = IsRegister;
            _dicApi["RecordShowRegisterGA"] = RecordShowRegisterGA;
            _dicApi["CheckingExpired"] = CheckingExpired;
            _dicApi["GetMailUrl"] = GetMailUrl;
            _dicApi["ShowOnlineRegister"] = ShowOnlineRegister;
            _dicApi["OnlineRegister"] = OnlineRegister;
            _dicApi["ActivateURL1"] = ActivateURL1;
            _dicApi["ActivateURL2"] = ActivateURL2;
            _dicApi["GetMachineCode"] = GetMachineCode;
            _dicApi["OfflineRegister"] = OfflineRegister;
            _dicApi["RegisterLimitEvent"] = RegisterLimitEvent;
            _dicApi["CheckingExport"] = CheckingExport;
            _dicApi["CheckingOperate"] = CheckingOperate;
            _dicApi["ResetOperate"] = ResetOperate;
            _dicApi["CheckingExportComplete"] = CheckingExportComplete;
        }

        /// <summary>
        /// 查询授权状态
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity IsRegister(RequestEntity entity)
        {
            // The controller's answer goes into Data unchanged, and Code is 1 whatever that answer
            // is.
            return new ResponseEntity()
            {
                Data = _RegisterController.IsRegister(),
                Code = 1
            };
        }

        /// <summary>
        /// 记录未授权时显示注册信息的GA
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity RecordShowRegisterGA(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();

            // Code is set only after the call returns; an exception from the controller propagates
            // and no response is returned.
            _RegisterController.RecordShowRegisterGA();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 试用期是否过期
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity CheckingExpired(RequestEntity entity)
        {
            // Like IsRegister, the controller result becomes Data directly, so a false or empty
            // result still arrives with Code 1.
            return new ResponseEntity()
            {
                Data = _RegisterController.CheckingExpired(),
                Code = 1
            };
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity GetMailUrl(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Here entity is read without a null check, so the request object itself must not be
            // null; only the payload type is tested.
            MailRequestEntity requestEntity = entity.Data as MailRequestEntity;
            if (requestEntity != null)
            {
                // The response carries only Code, and Data is left unset even when the call
                // succeeds.
                _RegisterController.GetMailUrl(requestEntity);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 显示在线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity ShowOnlineRegister(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();

            _RegisterController.ShowOnlineRegister();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 在线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity OnlineRegister(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // A missing or differently typed payload skips OnlineRegister entirely and leaves Code
            // unset.
            OnlineRegisterRequestEntity data = entity?.Data as OnlineRegisterRequestEntity;
            if (data != null)
            {
                _RegisterController.OnlineRegister(data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 打开获取web版激活码地址
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity ActivateURL1(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();

            // Takes no payload, so any request, including null, gets Code 1 once the call returns.
            _RegisterController.ActivateURL1();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 打开获取MAC作为激活码地址
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity ActivateURL2(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();

            _RegisterController.ActivateURL2();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity GetMachineCode(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            OfflineMachineRequestEntity data = entity?.Data as OfflineMachineRequestEntity;
            if (data != null)
            {
                _RegisterController.GetMachineCode(data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 离线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity OfflineRegister(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            OfflineRegisterRequestEntity data = entity?.Data as OfflineRegisterRequestEntity;
            if (data != null)
            {
                _RegisterController.OfflineRegister(data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 播报使用限制中的事件操作
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity RegisterLimitEvent(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Only LimitEventRequestEntity payloads reach LimitRuleController.RegisterEvent.
            LimitEventRequestEntity data = entity?.Data as LimitEventRequestEntity;
            if (data != null)
            {
                _LimitController.RegisterEvent(data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 检查导出
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity CheckingExport(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // The whole payload object is handed to the limit controller; this handler adds no
            // check beyond its type.
            CheckingExportRequestEntity data = entity?.Data as CheckingExportRequestEntity;
            if (data != null)
            {
                _LimitController.CheckingExport(data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 检查是否到达限制头
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity CheckingOperate(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // The is long test also rules out null and matches only a boxed long. A boxed int 5
            // fails it and leaves Code unset, while 5L passes and is unboxed below.
            if (entity != null && entity.Data != null && entity.Data is long)
            {
                _LimitController.CheckingOperate((long)entity.Data);
                responseEntity.Code = 1;
            }

            return responseEntity;
        }

        /// <summary>
        /// 对内调用
        /// </summary>
        public ResponseEntity ResetOperate(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Delegates to the parameterless overload, so routed and direct callers reset the same
            // LimitRuleController state.
            ResetOperate();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// Entry point for code that calls this controller directly rather than through a request
        /// key.
        /// </summary>
        public void ResetOperate()
        {
            _LimitController.ResetOperate();
        }

        /// <summary>
        /// 视频导出完成
        /// </summary>
        public ResponseEntity CheckingExportComplete(RequestEntity entity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // The routed handler and the direct overload below both reach the shared
            // LimitRuleController, so either path has the same effect.
            CheckingExportComplete();
            responseEntity.Code = 1;

            return responseEntity;
        }

        public void CheckingExportComplete()
        {
            _LimitController.CheckingExportComplete();
        }
    }
}

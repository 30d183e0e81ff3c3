/*
 * Serves the Register requests by sending each to one of two controllers built in the constructor.
 * RegisterController takes registration status, activation, mail and machine-code calls.
 * LimitRuleController takes the limit, export and operate checks. Handlers that need input read it
 * from entity.Data with an 'as' cast and call through only when the cast succeeds; otherwise Code
 * is left untouched. Only IsRegister and CheckingExpired put a result in Data. Every other handler
 * sets Code to 1 once the controller call returns, which reports that the call ran, not what it
 * decided.
 */
using SelneTro.Models;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Register;

namespace SelneTro.Bridge.FlowController.Common
{
    /// <summary>
    /// 注册统一操作接口
    /// </summary>
    [Route(Name = "Register")]
    class RegisterMergeController : BaseController
    {
        /// <summary>
        /// Receives every registration and activation call; it is set once in the constructor and
        /// reused.
        /// </summary>
        private RegisterController _RegisterController;
        /// <summary>
        /// Receives the limit, export and operate checks, including the reset and export-complete
        /// calls.
        /// </summary>
        private LimitRuleController _LimitController;
        public RegisterMergeController() : base()
        {
            this._RegisterController = new RegisterController();
            this._LimitController = new LimitRuleController();
        }

        /// <summary>
        /// 检查是否已注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "IsRegister")]
        public ResponseEntity IsRegister(RequestEntity entity)
        {
            // The controller's answer goes straight into Data with Code 1. No input is read, so
            // entity may be null.
            ResponseEntity resp = new ResponseEntity()
            {
                Data = this._RegisterController.IsRegister(),
                Code = 1
            };
            return resp;
        }

        /// <summary>
        /// 显示GA执行
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "RecordShowRegisterGA")]
        public ResponseEntity RecordShowRegisterGA(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            this._RegisterController.RecordShowRegisterGA();
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 注册弹窗过期判断
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "CheckingExpired")]
        public ResponseEntity CheckingExpired(RequestEntity entity)
        {
            // As in IsRegister, the result of CheckingExpired is returned as Data and entity is
            // ignored.
            ResponseEntity resp = new ResponseEntity
            {
                Data = this._RegisterController.CheckingExpired(),
                Code = 1
            };
            return resp;
        }

        /// <summary>
        /// 获取邮件URL
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "GetMailUrl")]
        public ResponseEntity GetMailUrl(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // A null entity, null Data, or data that is not a MailRequestEntity all yield null
            // here. That skips the controller call and leaves Code at its default.
            MailRequestEntity data = entity?.Data as MailRequestEntity;
            if (data != null)
            {
                this._RegisterController.GetMailUrl(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 显示在线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ShowOnlineRegister")]
        public ResponseEntity ShowOnlineRegister(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Takes no input and sets Code 1 unconditionally, so an exception from the controller
            // is the only way this reports anything else.
            this._RegisterController.ShowOnlineRegister();
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 在线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "OnlineRegister")]
        public ResponseEntity OnlineRegister(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Online registration proceeds only with an OnlineRegisterRequestEntity; anything else
            // returns without a call.
            OnlineRegisterRequestEntity data = entity?.Data as OnlineRegisterRequestEntity;
            if (data != null)
            {
                this._RegisterController.OnlineRegister(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 首次激活回调
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ActivateURL1")]
        public ResponseEntity ActivateURL1(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // ActivateURL1 ignores the request and answers Code 1 as soon as the controller call
            // returns.
            this._RegisterController.ActivateURL1();
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 离线激活GA
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ActivateURL2")]
        public ResponseEntity ActivateURL2(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Differs from ActivateURL1 only in which controller method it invokes.
            this._RegisterController.ActivateURL2();
            resp.Code = 1;
            return resp;
        }
        
        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "GetMachineCode")]
        public ResponseEntity GetMachineCode(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // The handler does not put anything into Data; it only reports that GetMachineCode was
            // called with valid input.
            OfflineMachineRequestEntity data = entity?.Data as OfflineMachineRequestEntity;
            if (data != null)
            {
                this._RegisterController.GetMachineCode(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 离线注册
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "OfflineRegister")]
        public ResponseEntity OfflineRegister(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Same guard as OnlineRegister, with OfflineRegisterRequestEntity as the required
            // type.
            OfflineRegisterRequestEntity data = entity?.Data as OfflineRegisterRequestEntity;
            if (data != null)
            {
                this._RegisterController.OfflineRegister(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 限制事件
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "RegisterLimitEvent")]
        public ResponseEntity RegisterLimitEvent(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // The event is handed to LimitRuleController.RegisterEvent rather than to the
            // registration controller.
            LimitEventRequestEntity data = entity?.Data as LimitEventRequestEntity;

            if (data != null)
            {
                this._LimitController.RegisterEvent(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 检测是否可导出
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "CheckingExport")]
        public ResponseEntity CheckingExport(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Export checks also go to the limit controller. Data stays unset, so the check's
            // outcome is not in this response.
            CheckingExportRequestEntity data = entity?.Data as CheckingExportRequestEntity ;
            if (data != null)
            {
                this._LimitController.CheckingExport(data);
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// 检测是否可操作
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "CheckingOperate")]
        public ResponseEntity CheckingOperate(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Checks entity and Data separately before the cast; the outcome matches the '?.'
            // pattern the other handlers use.
            if (entity != null && entity.Data != null)
            {
                CheckingOperateRequestEntity data = entity.Data as CheckingOperateRequestEntity;
                if (data != null)
                {
                    // Only the total frame count and upgrade action are passed on; other members
                    // of the request object are not read.
                    this._LimitController.CheckingOperate(data.TotalFrame, data.UpgradeAction);
                    resp.Code = 1;
                }
            }
            return resp;
        }

        /// <summary>
        /// 重置操作
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ResetOperate")]
        public ResponseEntity ResetOperate(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Delegates to the public overload below, so in-process callers and the route share
            // one reset path.
            this.ResetOperate();
            resp.Code = 1;
            return resp;
        }
        /// <summary>
        /// Lets code in this assembly call LimitRuleController.ResetOperate without building a
        /// RequestEntity.
        /// </summary>
        public void ResetOperate()
        {
            this._LimitController.ResetOperate();
        }

        /// <summary>
        /// 检测导出过程
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "CheckingExportComplete")]
        public ResponseEntity CheckingExportComplete(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Same split as ResetOperate: the route wrapper only adds Code 1 around the
            // parameterless overload.
            this.CheckingExportComplete();
            resp.Code = 1;
            return resp;
        }
        /// <summary>
        /// Lets code in this assembly run LimitRuleController.CheckingExportComplete without a
        /// RequestEntity.
        /// </summary>
        public void CheckingExportComplete()
        {
            this._LimitController.CheckingExportComplete();
        }
    }
}

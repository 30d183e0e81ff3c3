/*
 * Exposes update operations through six request keys, all backed by one UpdateController built in
 * the constructor with a logger resolved from the application's services. Register and CheckUpdate
 * check their payload type and, on bad input, write Code 0 explicitly, unlike the other handlers.
 * The remaining four ignore the payload, call through and set Code 1. Callers must send the keys
 * exactly as registered, including the spelling Ungister.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Routes;
using SelneTro.Bridge.SingleFlow.Update;
using System;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;

namespace SelneTro.Bridge.MergeFlow
{
    /// <summary>
    /// 版本更新
    /// </summary>
    internal class UpdateMergeController : BaseMergeController
    {
        private UpdateController _UpdateController;
        public UpdateMergeController()
        {
            // The logger is resolved once here and handed to the controller for all later calls.
            ILog logger = System.Windows.Application.Current.GetService<ILog>();
            _UpdateController = new UpdateController(logger);
        }

        public override void InitApi()
        {
            _dicApi["Register"] = Register;
            _dicApi["Ungister"] = Ungister;
            _dicApi["CheckUpdate"] = CheckUpdate;
            _dicApi["StartDownload"] = StartDownload;
            _dicApi["CancelDownload"] = CancelDownload;
            _dicApi["ClearUp"] = ClearUp;
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public ResponseEntity Register(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            UpdateRequestEntity updateRequestEntity = requestEntity?.Data as UpdateRequestEntity;
            //参数检查
            if (updateRequestEntity != null)
            {
                _UpdateController.Register(updateRequestEntity);
                responseEntity.Code = 1;
            }
            else
            {
                responseEntity.Code = 0;
            }
            return responseEntity;
        }

        /// <summary>
        /// 反注册
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        public ResponseEntity Ungister(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Takes no payload, so even a null request gets Code 1.
            _UpdateController.Ungister();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="requestEntity"> 本地版本号 </param>
        /// <returns></returns>
        public ResponseEntity CheckUpdate(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Only a System.Version instance passes: a version sent as the string "1.2.3" fails
            // the as-cast, so the response gets Code 0 and no Data.
            Version updateRequestEntity = requestEntity?.Data as Version;
            if (updateRequestEntity != null)
            {
                var response = _UpdateController.CheckUpdate(updateRequestEntity);
                // A null result from the controller also yields Code 0, and Data receives that
                // null, so Code 1 here means Data is non-null.
                responseEntity.Code = response == null ? 0 : 1;
                responseEntity.Data = response;
            }
            else
            {
                responseEntity.Code = 0;
            }

            return responseEntity;
        }

        /// <summary>
        /// UI开始下载
        /// </summary>
        public ResponseEntity StartDownload(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Code 1 means only that StartDownload returned; it says nothing about the download's
            // outcome.
            _UpdateController.StartDownload();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        /// 取消下载（该方法同步）
        /// </summary>
        public ResponseEntity CancelDownload(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            _UpdateController.CancelDownload();
            responseEntity.Code = 1;

            return responseEntity;
        }

        /// <summary>
        ///  清空下载的资源
        /// </summary>
        public ResponseEntity ClearUp(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            _UpdateController.ClearUp();
            responseEntity.Code = 1;

            return responseEntity;
        }
    }
}

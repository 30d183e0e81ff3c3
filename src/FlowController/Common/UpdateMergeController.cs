/*
 * Serves the Update requests by forwarding each to one UpdateController, built in the constructor
 * with the application's ILog service. Register and CheckUpdate set Code to 0 explicitly when
 * their input is missing. CheckUpdate also reports 0 when the controller returns null. The
 * remaining handlers take no input and answer Code 1 once the call returns.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Update;
using System;

namespace SelneTro.Bridge.FlowController.Common
{
    /// <summary>
    /// 软件更新操作
    /// </summary>
    [Route(Name = "Update")]
    class UpdateMergeController : BaseController
    {
        /// <summary>
        /// 软件更新操作
        /// </summary>
        private UpdateController _UpdateController;
        public UpdateMergeController() : base()
        {
            // The logger comes from Application.Current through GetService and is handed to the
            // UpdateController; this class keeps no reference of its own.
            ILog log = System.Windows.Application.Current.GetService<ILog>();
            this._UpdateController = new UpdateController(log);
        }

        /// <summary>
        /// 注册升级推送
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Register")]
        public ResponseEntity Register(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            // A null request, or data of another type, gives null here and Code 0, so no
            // registration is attempted.
            UpdateRequestEntity data = requestEntity?.Data as UpdateRequestEntity;

            if (data != null)
            {
                this._UpdateController.Register(data);
                resp.Code = 1;
            }
            else
            {
                resp.Code = 0;
            }

            return resp;
        }

        /// <summary>
        /// 取消升级推送
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "Ungister")]
        public ResponseEntity Ungister(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            this._UpdateController.Ungister();
            resp.Code = 1;

            return resp;
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CheckUpdate")]
        public ResponseEntity CheckUpdate(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Version is a class, so default(Version) is null and the test below is a null check.
            // Data that is not a Version also fails it.
            Version version = requestEntity?.Data as Version;

            if (version != default(Version))
            {
                UpdateResponseEntity updateResp = this._UpdateController.CheckUpdate(version);
                // Example: if the controller returns an UpdateResponseEntity, Code is 1 and Data
                // holds it. If it returns null, Code is 0 and Data is null.
                resp.Code = updateResp != null ? 1 : 0;
                resp.Data = updateResp;
            }
            else
            {
                resp.Code = 0;
            }

            return resp;
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "StartDownload")]
        public ResponseEntity StartDownload(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            // Takes no input. Download, cancel and clear-up all report Code 1 whenever the
            // controller call returns without throwing.
            this._UpdateController.StartDownload();
            resp.Code = 1;

            return resp;
        }

        /// <summary>
        /// 取消更新
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "CancelDownload")]
        public ResponseEntity CancelDownload(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            this._UpdateController.CancelDownload();
            resp.Code = 1;

            return resp;
        }

        /// <summary>
        /// 清除升级包
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "ClearUp")]
        public ResponseEntity ClearUp(RequestEntity requestEntity)
        {
            ResponseEntity resp = new ResponseEntity();
            this._UpdateController.ClearUp();
            resp.Code = 1;

            return resp;
        }
    }
}

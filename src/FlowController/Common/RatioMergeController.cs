/*
 * Serves the four AspectRatio requests. Each handler unpacks the RequestEntity, passes the sizes
 * to one AspectRatioController built in the constructor, and wraps the answer in a ResponseEntity.
 * The class route name joined with each method route name gives the dotted strings listed under
 * AspectRatio in APIRoute. A handler sets Code to 1 only after the controller call returns. When
 * the request data is missing or of the wrong type, the two conversion handlers return the
 * response with Code and Data left untouched.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Ratio;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace SelneTro.Bridge.FlowController.Common
{
    /// <summary>
    /// 预览比例切换操作CLIENT
    /// </summary>
    [Route(Name = "AspectRatio")]
    class RatioMergeController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and reused for every request this instance serves.
        /// </summary>
        private AspectRatioController _RatioController;
        private ILog _Logger;
        public RatioMergeController() : base()
        {
            this._RatioController = new AspectRatioController();
            this._Logger = Application.Current.GetService<ILog>();
        }

        /// <summary>
        /// 获取现有的比例列表
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "GetAspectRatioModelList")]
        public ResponseEntity GetAspectRatioModelList(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            IList<AspectRatioModel> data = this._RatioController.GetAspectRatioModelList();
            resp.Data = data;
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 根据比例类型获取具体的比例
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "GetAspectRatioModel")]
        public ResponseEntity GetAspectRatioModel(RequestEntity entity)
        {
            ResponseEntity resp = new ResponseEntity();
            // This is a direct unbox, not an 'as' test. Data must be a boxed System.Windows.Size.
            // Otherwise this throws InvalidCastException, or NullReferenceException when Data or
            // entity is null.
            Size ratioType = (Size)entity.Data;
            AspectRatioModel data = this._RatioController.GetAspectRatioModel(ratioType);
            resp.Data = data;
            resp.Code = 1;
            return resp;
        }

        /// <summary>
        /// 比例转换
        /// 比例中添加一个参数，类型为尺寸；
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ConvertSize")]
        public ResponseEntity ConvertSize(RequestEntity entity)
        {
            // The 'as' cast with '?.' turns a null entity, or data of another type, into null. In
            // that case the handler returns without calling the controller.
            RatioResolutionRequestEntity data = entity?.Data as RatioResolutionRequestEntity;
            ResponseEntity resp = new ResponseEntity();

            if (data != null)
            {
                Size convertSize = this.ConvertSize(data.SrcSize, data.RatioSize);
                resp.Data = convertSize;
                resp.Code = 1;
            }
            return resp;
        }

        /// <summary>
        /// Passes the request's two WPF sizes on to the ratio controller.
        /// </summary>
        public Size ConvertSize(Size srcRect, Size ratioRect)
        {
            // Both sizes are rebuilt from width and height and passed in source-then-ratio order,
            // and the controller's result is returned unchanged. Code in this assembly can
            // therefore get the conversion without building a RequestEntity.
            var ret = this._RatioController.ConvertSize(new Size(srcRect.Width, srcRect.Height), new Size(ratioRect.Width, ratioRect.Height));
            return ret;
        }
                
        /// <summary>
        /// 计算分辨率
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [Route(Name = "ConvertResolution")]
        private ResponseEntity ConvertResolution(RequestEntity entity)
        {
            RatioResolutionRequestEntity data = entity?.Data as RatioResolutionRequestEntity;
            ResponseEntity resp = new ResponseEntity();

            if (data != null)
            {
                var srcrace = data.SrcSize;
                var ratioSize = data.RatioSize;
                // Same request shape and null handling as ConvertSize, but the sizes go to the
                // controller's ConvertResolution instead.
                Size converResolutionSize = this._RatioController.ConvertResolution(new Size(srcrace.Width, srcrace.Height), new Size(ratioSize.Width, ratioSize.Height));
                resp.Data = converResolutionSize;
                resp.Code = 1;
            }

            return resp;
        }
    }
}

/*
 * Exposes aspect-ratio operations as request handlers. InitApi puts four string keys into the
 * inherited _dicApi table. Each handler unpacks RequestEntity.Data, calls the single
 * AspectRatioController built in the constructor, and wraps the result in a ResponseEntity with
 * Code 1. The two handlers that read a RatioResolutionRequestEntity use an as-cast. A null
 * request, a null payload or a payload of another type skips the call and returns a response with
 * Code and Data unset. GetAspectRatioModel instead unboxes its payload directly and has no such
 * fallback.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.Routes;
using System.Windows;
using SelneTro.Bridge.SingleFlow.Ratio;
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using RatioResolutionRequestEntity = SelneTro.Bridge.Models.RatioResolutionRequestEntity;

namespace SelneTro.Bridge.MergeFlow
{
    /// <summary>
    /// 宽高比控制器
    /// </summary>
    internal class RatioMergeController : BaseMergeController
    {
        /// <summary>
        /// One instance serves every request routed to this controller for as long as the
        /// controller lives.
        /// </summary>
        private AspectRatioController _RatioController;
        private ILog _Logger;
        public RatioMergeController()
        {
            _RatioController = new AspectRatioController();
            _Logger = Application.Current.GetService<ILog>();
        }

        public override void InitApi()
        {
            _dicApi["GetAspectRatioModelList"] = GetAspectRatioModelList;
            _dicApi["GetAspectRatioModel"] = GetAspectRatioModel;
            _dicApi["ConvertResolution"] = ConvertResolution;
            _dicApi["ConvertSize"] = ConvertSize;
        }
        /// <summary>
        /// 获取宽高比
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity GetAspectRatioModelList(RequestEntity entity)
        {
            var responseEntity = new ResponseEntity();
            var list = _RatioController.GetAspectRatioModelList();
            responseEntity.Data = list;
            responseEntity.Code = 1;
            return responseEntity;
        }

        /// <summary>
        /// 获取当前宽高比
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity GetAspectRatioModel(RequestEntity entity)
        {
            var responseEntity = new ResponseEntity();
            // Direct unboxing: the payload must be a boxed System.Windows.Size, and a null request
            // or payload, or any other type, throws instead of returning a response.
            Size size = (Size)entity.Data;
            var list = _RatioController.GetAspectRatioModel(size);
            responseEntity.Data = list;
            responseEntity.Code = 1;
            return responseEntity;
        }
        /// <summary>
        /// 为妙手自动裁剪模块提供依据
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity ConvertSize(RequestEntity entity)
        {
            // The null-conditional access turns a null request into a null payload, so both cases
            // fall through to the unset response below.
            RatioResolutionRequestEntity convertInfoEntity = entity?.Data as RatioResolutionRequestEntity;
            ResponseEntity responseEntity = new ResponseEntity();
            if (convertInfoEntity != null)
            {
                // Overload resolution picks the two-Size method below, which forwards to
                // AspectRatioController, so this is not a recursive call.
                Size size = ConvertSize(convertInfoEntity.SrcSize, convertInfoEntity.RatioSize);
                responseEntity.Data = size;
                responseEntity.Code = 1;
            }

            return responseEntity;
        }


        /// <summary>
        /// 为妙手自动裁剪模块提供依据
        /// </summary>
        /// <param name="srcRect"></param>
        /// <param name="ratioRect"></param>
        /// <returns></returns>
        public Size ConvertSize(Size srcRect, Size ratioRect)
        {

            return _RatioController.ConvertSize(srcRect, ratioRect);

        }

        /// <summary>
        /// 转换到预览分辨率。
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ResponseEntity ConvertResolution(RequestEntity entity)
        {

            RatioResolutionRequestEntity convertInfoEntity = entity?.Data as RatioResolutionRequestEntity;
            ResponseEntity responseEntity = new ResponseEntity();
            if (convertInfoEntity != null)
            {
                // Code is set only after the conversion returns, so an exception here propagates
                // and no response is built.
                Size resolutionSize = _RatioController.ConvertResolution(convertInfoEntity.SrcSize, convertInfoEntity.RatioSize);
                responseEntity.Data = resolutionSize;
                responseEntity.Code = 1;
            }

            return responseEntity;
        }
    }
}

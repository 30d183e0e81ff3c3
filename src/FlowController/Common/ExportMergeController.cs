/*
 * Routes export requests to a single ExportController. Each handler reads RequestEntity.Data as
 * the model it expects, forwards it, and returns the result in a ResponseEntity whose Code is set
 * to 1 in every handler. Completion is intercepted. SetExportEvent keeps the caller's completion
 * callback and registers this class's ExportComplete in its place. ExportComplete first notifies
 * the "Register" controller of a successful export and then forwards the flag.
 */
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Export;
using System;

namespace SelneTro.Bridge.FlowController.Common
{
    [Route(Name = "Export")]
    internal class ExportMergeController : BaseController,IDisposable
    {

        ExportController _exportController;
        /// <summary>
        /// Holds the caller's completion callback for ExportComplete to forward to. It stays null
        /// until SetExportEvent runs, and until then forwarding is skipped.
        /// </summary>
        private Action<bool> _funcExportComplete;

        public ExportMergeController()
        {
            _exportController = new ExportController();
        }

        [Route(Name = nameof(SetExportEvent))]
        public ResponseEntity SetExportEvent(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            entity.Code = 1;
            // The `as` cast gives null if Data is not an ExportEventEntity, and the next line then
            // throws a NullReferenceException.
            ExportEventEntity data = requestEntity.Data as ExportEventEntity;
            _funcExportComplete = data.ExportComplete;
            // ExportComplete is passed instead of data.ExportComplete, so the register check runs
            // before the caller hears of completion. The error, percentage and time callbacks pass
            // through unchanged.
            _exportController.SetExportEvent(ExportComplete, data.ExportErrorAction, data.ExportPercentageAction, data.ExportTakeTimeAction);
            return entity;
        }

        private void ExportComplete(bool complete)
        {
            // Only a true flag triggers the register check, but false is still forwarded to the
            // caller.
            if(complete)
            {
                RegisterController?.CheckingExportComplete();
            }
            _funcExportComplete?.Invoke(complete);
        }

        [Route(Name = nameof(LoadExportConfig))]
        public ResponseEntity LoadExportConfig(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            AspectRatioModel ratioModel =requestEntity.Data as AspectRatioModel;
            entity.Data = _exportController.LoadExportConfig(ratioModel);
            return entity;
        }

        [Route(Name = nameof(GetDefauleFrameRate))]
        public ResponseEntity GetDefauleFrameRate(RequestEntity requestEntity)
        {
            return new ResponseEntity() { Code = 1, Data = _exportController.GetDefauleFrameRate() };
        }
         [Route(Name = nameof(GetPlatformVideoDecoder))]       
         public ResponseEntity GetPlatformVideoDecoder(RequestEntity requestEntity)
        {

            return new ResponseEntity() { Code = 1, Data = _exportController.GetPlatformVideoDecoder(requestEntity.Data as ExportConfigPlatformType) };
        }

        [Route(Name = nameof(Cancel))]
        public ResponseEntity Cancel(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            entity.Code = 1;
            _exportController.CancelExport();
            return entity;
        }
        [Route(Name = nameof(Export))]
        ResponseEntity Export(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity();
            entity.Code = 1;
            ExportConfigEntity config = requestEntity.Data as ExportConfigEntity;
            // Every setting comes from one ExportConfigEntity. The reply carries Code 1 and no
            // data from ExportAsync, whatever the outcome.
            _exportController.ExportAsync(config.SavePath, config.PlatformType, 
                config.PlatFormTypeItem, config.AudioDecoder, config.VideoDecoderItem, 
                config.ExportSize, config.ExportDuration, config.IsTemplateExport,
                config.IsVideo, config.Port,config.RatioModel, config.IsTrimAudio);
            return entity;
        }

        [Route(Name = nameof(CalcExportSize))]
        ResponseEntity CalcExportSize(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            ExportConfigEntity config = requestEntity.Data as ExportConfigEntity;
            // Only the platform item and the duration feed the size estimate.
            entity.Data = _exportController.CalcExportSize(config.PlatFormTypeItem, config.ExportDuration);
            return entity;
        }

        [Route(Name = nameof(StartConsumer))]
        ResponseEntity StartConsumer(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            // This unboxing cast throws instead of yielding null when Data is not an EPort: an
            // InvalidCastException for another type, or a NullReferenceException for null.
            EPort port = (EPort)requestEntity.Data;
            entity.Data= _exportController.StartConsumer(port);
            return entity;
        }

        [Route(Name = nameof(StopConsumer))]
        ResponseEntity StopConsumer(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            EPort port = (EPort)requestEntity.Data;
            entity.Data = _exportController.StopConsumer(port);
            return entity;
        }

        [Route(Name = nameof(ConverImage))]
        ResponseEntity ConverImage(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            MaterialModel material = (MaterialModel)requestEntity.Data;
            entity.Data = _exportController.ConverImage(material);
            return entity;
        }
        [Route(Name = nameof(CanTrimAudio))]
        ResponseEntity CanTrimAudio(RequestEntity requestEntity)
        {
            ResponseEntity entity = new ResponseEntity() { Code = 1 };
            EPort port = (EPort)requestEntity.Data;
            // The out parameter overwrites the 0. Flag and limit are then packed into one response
            // object.
            int maxTime = 0;
            bool isCan = _exportController.CanTrimAudio(port,out maxTime);
            ExportCanTrimAudioResponse response = new ExportCanTrimAudioResponse() { CanTrim = isCan,MaxTime = maxTime};
            entity.Data = response;
            return entity;
        }

        /// <summary>
        /// Resolved by route name on every access. The `as` cast gives null when "Register" does
        /// not yield a RegisterMergeController, and ExportComplete's ?. then skips the check.
        /// </summary>
        RegisterMergeController RegisterController => this.GetController("Register") as RegisterMergeController;

        public void Dispose()
        {
            
        }
    }
}

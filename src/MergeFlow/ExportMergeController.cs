/*
 * Publishes export operations under string API names. Each handler unpacks the request's Data into
 * the type it needs, forwards it to a single ExportController and wraps any result in a
 * ResponseEntity with Code 1. SetExportEvent has to run before an export for completion to reach
 * the caller. It keeps the caller's completion callback and hands ExportComplete to the
 * ExportController in its place, so a successful export first triggers the Register controller's
 * check and then notifies the caller. Error, percentage and take-time callbacks pass to the
 * ExportController unchanged.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Export;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;
using System;

namespace SelneTro.Bridge.MergeFlow
{
    class ExportMergeController : BaseMergeController, IDisposable
    {
        /// <summary>
        /// Single ExportController shared by every handler. It is created in the constructor, so it
        /// exists before any API call arrives.
        /// </summary>
        private ExportController _exportController;
        /// <summary>
        /// Caller's completion callback, stored by SetExportEvent. It stays null until then, and
        /// ExportComplete skips it while null.
        /// </summary>
        private Action<bool> _funcExportComplete;

        public ExportMergeController()
        {
            _exportController = new ExportController();
        }

        /// <summary>
        /// These keys are the strings callers use to reach each handler, so renaming a key changes
        /// the public API even if the method keeps its name.
        /// </summary>
        public override void InitApi()
        {
            _dicApi["SetExportEvent"] = SetExportEvent;
            _dicApi["LoadExportConfig"] = LoadExportConfig;
            _dicApi["GetDefauleFrameRate"] = GetDefauleFrameRate;
            _dicApi["GetPlatformVideoDecoder"] = GetPlatformVideoDecoder;
            _dicApi["Export"] = Export;
            _dicApi["Cancel"] = Cancel;
            _dicApi["CalcExportSize"] = CalcExportSize;
            _dicApi["StartConsumer"] = StartConsumer;
            _dicApi["StopConsumer"] = StopConsumer;
            _dicApi["ConverImage"] = ConverImage;
            _dicApi["CanTrimAudio"] = CanTrimAudio;
        }

        /// <summary>
        /// The caller's ExportComplete is stored, not passed on; the local ExportComplete wrapper
        /// goes to the controller so the Register step can run first.
        /// </summary>
        public ResponseEntity SetExportEvent(RequestEntity requestEntity)
        {
            ResponseEntity resEntiy = new ResponseEntity();
            resEntiy.Code = 1;
            var exportEventEntity = requestEntity.Data as ExportEventEntity;
            _funcExportComplete = exportEventEntity.ExportComplete;
            _exportController.SetExportEvent(ExportComplete, exportEventEntity.ExportErrorAction, exportEventEntity.ExportPercentageAction, exportEventEntity.ExportTakeTimeAction);
            return resEntiy;
        }

        /// <summary>
        /// Runs when the export finishes. For true, the Register check runs and then the caller's
        /// callback; for false, only the caller's callback runs.
        /// </summary>
        void ExportComplete(bool complete)
        {
            if (complete)
            {
                // The Register controller is looked up on each call. When none is found under that
                // name, the null-conditional skips the check.
                RegisterController?.CheckingExportComplete();
            }
            _funcExportComplete?.Invoke(complete);
        }

        public ResponseEntity LoadExportConfig(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var aspectRatioModel = requestEntity.Data as AspectRatioModel;
            resEntity.Data = _exportController.LoadExportConfig(aspectRatioModel);
            return resEntity;
        }

        public ResponseEntity GetDefauleFrameRate(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            resEntity.Data = _exportController.GetDefauleFrameRate();
            return resEntity;

        }

        public ResponseEntity GetPlatformVideoDecoder(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            resEntity.Data = _exportController.GetPlatformVideoDecoder(requestEntity.Data as ExportConfigPlatformType);
            return resEntity;
        }

        /// <summary>
        /// Returns Code 1 whether or not an export is running; the ExportController decides what
        /// cancelling does.
        /// </summary>
        public ResponseEntity Cancel(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            _exportController.CancelExport();
            return resEntity;
        }

        /// <summary>
        /// Returns as soon as ExportAsync has been called, so Code 1 means the export started.
        /// Completion, errors and progress arrive later through the callbacks set by
        /// SetExportEvent.
        /// </summary>
        ResponseEntity Export(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var exportConfigEntity = requestEntity.Data as ExportConfigEntity;
            _exportController.ExportAsync(exportConfigEntity.SavePath
                , exportConfigEntity.PlatformType
                , exportConfigEntity.PlatFormTypeItem
                , exportConfigEntity.AudioDecoder
                , exportConfigEntity.VideoDecoderItem
                , exportConfigEntity.ExportSize
                , exportConfigEntity.ExportDuration
                , exportConfigEntity.IsTemplateExport
                , exportConfigEntity.IsVideo
                , exportConfigEntity.Port
                , exportConfigEntity.RatioModel
                , exportConfigEntity.IsTrimAudio
               );
            return resEntity;
        }

        /// <summary>
        /// The size estimate depends only on the platform item and the duration in the config; the
        /// other ExportConfigEntity fields are ignored here.
        /// </summary>
        ResponseEntity CalcExportSize(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var exportConfigEntity = requestEntity.Data as ExportConfigEntity;
            resEntity.Data = _exportController.CalcExportSize(exportConfigEntity.PlatFormTypeItem, exportConfigEntity.ExportDuration);
            return resEntity;
        }

        /// <summary>
        /// Data must hold a boxed EPort. The direct cast throws InvalidCastException for any other
        /// type.
        /// </summary>
        ResponseEntity StartConsumer(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            EPort port = (EPort)requestEntity.Data;
            resEntity.Data = _exportController.StartConsumer(port);
            return resEntity;
        }

        ResponseEntity StopConsumer(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            EPort port = (EPort)requestEntity.Data;
            resEntity.Data = _exportController.StopConsumer(port);
            return resEntity;
        }

        ResponseEntity ConverImage(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            MaterialModel model = (MaterialModel)requestEntity.Data;
            resEntity.Data = _exportController.ConverImage(model);
            return resEntity;
        }

        /// <summary>
        /// Packs both results into one response: the return value becomes CanTrim and the out value
        /// becomes MaxTime.
        /// </summary>
        ResponseEntity CanTrimAudio(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            EPort port = (EPort)requestEntity.Data;
            var rMax = _exportController.CanTrimAudio(port, out int max);
            resEntity.Data = new ExportCanTrimAudioResponse() { CanTrim = rMax, MaxTime = max };
            return resEntity;
        }

        /// <summary>
        /// Resolved by name on each access, so it is null when no controller is registered as
        /// "Register" or the registered one is another type.
        /// </summary>
        RegisterMergeController RegisterController => GetController("Register") as RegisterMergeController;

        public void Dispose()
        {
            
        }
    }
}

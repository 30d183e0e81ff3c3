using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SelneTro.Bridge.SingleFlow.Export
{
    internal class ExportController
    {
        public void SetExportEvent(Action<bool> exportComplete, Action<string> exportErrorAction, Action<double> exportPercentageAction, Action<string> exportTakeTimeAction)
        {
            throw new NotImplementedException();
        }

        public List<ExportConfigPlatformType> LoadExportConfig(AspectRatioModel ratioModel)
        {
            throw new NotImplementedException();
        }

        public double GetDefauleFrameRate()
        {
            throw new NotImplementedException();
        }

        public List<ExportConfigDecoderItem> GetPlatformVideoDecoder(ExportConfigPlatformType platformType)
        {
            throw new NotImplementedException();
        }

        public void CancelExport()
        {
            throw new NotImplementedException();
        }

        public Task ExportAsync(string savePath, ExportConfigPlatformType platformType, TypeItem platFormTypeItem, ExportConfigAudioDecoder audioDecoder,
            ExportConfigDecoderItem videoDecoderItem, double exportSize, string exportDuration, bool isTemplateExport,
            bool isVideo, EPort port, AspectRatioModel ratioModel, bool isTrimAudio)
        {
            throw new NotImplementedException();
        }

        public double CalcExportSize(TypeItem platFormTypeItem, string exportDuration)
        {
            throw new NotImplementedException();
        }

        public bool StartConsumer(EPort port)
        {
            throw new NotImplementedException();
        }

        public bool StopConsumer(EPort port)
        {
            throw new NotImplementedException();
        }

        public string ConverImage(MaterialModel material)
        {
            throw new NotImplementedException();
        }

        public bool CanTrimAudio(EPort port, out int maxTime)
        {
            throw new NotImplementedException();
        }
    }
}

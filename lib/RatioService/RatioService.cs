using System;
using System.Collections.Generic;
using System.Windows;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.RatioService
{
    public interface IAspectRatioConfig
    {
        IList<AspectRatioModel> GetAspectRatio();
        AspectRatioModel GetAspectRatioModel(Size ratioSize);
    }

    public interface IResolutionConverter
    {
        Size ConvertSize(Size srcRect, Size ratioRect);
        Size ConvertResolution(Size srcRect, Size ratioRect);
    }

    public interface IFrameRateConverter
    {
    }

    public static class AspectRatioConfigFactory
    {
        public static IAspectRatioConfig CreateInstance(ILog log) => new AspectRatioConfig(log);
    }

    public static class ResolutionConverterFactory
    {
        public static IResolutionConverter CreateInstance() => new ResolutionConverter();
    }

    public static class FrameRateConverterFactory
    {
        public static IFrameRateConverter CreateConverter(ILog log) => new FrameRateConverter(log);
    }

    internal class AspectRatioConfig : IAspectRatioConfig
    {
        private readonly ILog _log;

        public AspectRatioConfig(ILog log)
        {
            _log = log;
        }

        public IList<AspectRatioModel> GetAspectRatio() => throw new NotImplementedException();
        public AspectRatioModel GetAspectRatioModel(Size ratioSize) => throw new NotImplementedException();
    }

    internal class ResolutionConverter : IResolutionConverter
    {
        public Size ConvertSize(Size srcRect, Size ratioRect) => throw new NotImplementedException();
        public Size ConvertResolution(Size srcRect, Size ratioRect) => throw new NotImplementedException();
    }

    internal class FrameRateConverter : IFrameRateConverter
    {
        private readonly ILog _log;

        public FrameRateConverter(ILog log)
        {
            _log = log;
        }
    }
}

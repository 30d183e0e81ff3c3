/*
 * Gives callers aspect-ratio data and size conversion by passing each call to one of two services.
 * Both services are resolved from the application's container when the controller is built. The
 * list and lookup calls go to the ratio config, and both conversions go to the resolution
 * converter. Size here is System.Windows.Size.
 */
using SelneTro.DependencyInjection;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.RatioModel;
using SelneTro.RatioService;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Ratio
{
    internal class AspectRatioController : IDisposable
    {
        /// <summary>
        /// One default-constructed model shared by every caller, since the field is static and
        /// readonly.
        /// </summary>
        public static readonly AspectRatioModel Empty = new AspectRatioModel();

        private ILog _Logger;
        private IResolutionConverter _ResolutionConverter;
        private IAspectRatioConfig _RatioConfig;

        public AspectRatioController()
        {
            // Each service is resolved once here and then used directly, with no null checks on
            // later calls.
            _ResolutionConverter = Application.Current.GetService<IResolutionConverter>();
            _RatioConfig = Application.Current.GetService<IAspectRatioConfig>();
            _Logger = Application.Current.GetService<ILog>();
        }

        public IList<AspectRatioModel> GetAspectRatioModelList()
        {
            return _RatioConfig.GetAspectRatio();
        }

        public AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            return _RatioConfig.GetAspectRatioModel(ratioSize);
        }

        public Size ConvertSize(Size srcRect, Size ratioRect)
        {
            // ConvertSize and ConvertResolution take the same arguments and each passes them to
            // its own converter method unchanged.
            return _ResolutionConverter.ConvertSize(srcRect, ratioRect);
        }

        public Size ConvertResolution(Size srcRect, Size ratioRect)
        {
            return _ResolutionConverter.ConvertResolution(srcRect, ratioRect);
        }

        public void Dispose()
        {

        }
    }
}

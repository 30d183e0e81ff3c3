/*
 * Serves aspect-ratio lookups and size conversions through interfaces whose implementations are
 * internal and reached only through the factories. AspectRatioConfig reads a JSON list of ratios
 * once, caches it and finds the listed ratio matching a given shape. ResolutionConverter fits a
 * ratio inside a display size or derives an output resolution with even sides. FrameRateConverter
 * holds only a log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Newtonsoft.Json;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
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

    /// <summary>The ratio list shipped in Configs/AspectRatios.json next to the program.</summary>
    internal class AspectRatioConfig : IAspectRatioConfig
    {
        private readonly ILog _log;
        private readonly string _file;
        private IList<AspectRatioModel> _ratios;

        /// <summary>
        /// The default path is the AspectRatios.json file under the program's config folder.
        /// </summary>
        public AspectRatioConfig(ILog log) : this(log, Path.Combine(PathUtils.ConfigAppPath, "AspectRatios.json"))
        {
        }

        /// <summary>
        /// The file path is passed in here, so a different file can stand in for the default one.
        /// </summary>
        internal AspectRatioConfig(ILog log, string file)
        {
            _log = log;
            _file = file;
        }

        /// <summary>Read once; an unreadable file gives an empty list.</summary>
        public IList<AspectRatioModel> GetAspectRatio()
        {
            // Only successful reads are cached; after an exception _ratios stays null, so the next
            // call tries the file again.
            if (_ratios != null)
                return _ratios;
            try
            {
                // A file holding JSON null is cached as an empty list.
                return _ratios = JsonConvert.DeserializeObject<List<AspectRatioModel>>(File.ReadAllText(_file)) ?? new List<AspectRatioModel>();
            }
            catch (Exception ex)
            {
                _log.Log(LogType.ERROR, "Reading the aspect ratios failed: " + _file, ex);
                return new List<AspectRatioModel>();
            }
        }

        /// <summary>The listed ratio of ratioSize's shape (16x9 and 1920x1080 both give 16:9), or null.</summary>
        public AspectRatioModel GetAspectRatioModel(Size ratioSize)
        {
            // A zero height gives an infinite or NaN ratio, which matches no entry, so the result
            // is null.
            double ratio = ratioSize.Width / ratioSize.Height;
            // The tolerance is an absolute 0.01, so 1366x768 (1.7786) matches 16:9 (1.7778).
            return GetAspectRatio().FirstOrDefault(r => Math.Abs((double)r.Width / r.Height - ratio) < 0.01);
        }
    }

    internal class ResolutionConverter : IResolutionConverter
    {
        /// <summary>The largest size of ratioRect's shape inside srcRect: 800x600 at 16:9 gives 800x450.</summary>
        public Size ConvertSize(Size srcRect, Size ratioRect)
        {
            // A non-positive ratio side would divide by zero, so an empty 0x0 size is returned.
            if (ratioRect.Width <= 0 || ratioRect.Height <= 0)
                return new Size();
            // The smaller scale wins: 1080x1920 at 16:9 gives min(67.5, 213.3) = 67.5, which is
            // 1080x607.5, with no rounding.
            double scale = Math.Min(srcRect.Width / ratioRect.Width, srcRect.Height / ratioRect.Height);
            return new Size(ratioRect.Width * scale, ratioRect.Height * scale);
        }

        /// <summary>
        /// The resolution of ratioRect's shape that keeps srcRect's short side, in even pixels for the encoder:
        /// 1920x1080 at 16:9 gives 1920x1080, at 9:16 1080x1920, at 4:3 1440x1080.
        /// </summary>
        public Size ConvertResolution(Size srcRect, Size ratioRect)
        {
            if (ratioRect.Width <= 0 || ratioRect.Height <= 0)
                return new Size();
            // Landscape and square ratios keep side as the height, and portrait ratios keep it as
            // the width: 1280x720 at 4:3 gives 960x720, and at 1:1 it gives 720x720.
            double side = Math.Min(srcRect.Width, srcRect.Height);
            return ratioRect.Width >= ratioRect.Height
                ? new Size(Even(side * ratioRect.Width / ratioRect.Height), Even(side))
                : new Size(Even(side), Even(side * ratioRect.Height / ratioRect.Width));
        }

        /// <summary>
        /// Math.Round rounds midpoints to even here, so 607 becomes 608 (303.5 to 304) but 605
        /// becomes 604 (302.5 to 302).
        /// </summary>
        private static double Even(double value) => Math.Round(value / 2) * 2;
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

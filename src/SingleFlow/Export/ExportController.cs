/*
 * Bridges the UI's export panel to the engine. The preset queries read ExportConfig from the app's
 * config path. ExportAsync turns the chosen preset, codecs and flags into an ExportContent and
 * runs IFFmpeg.Export on a pool thread. Progress, elapsed time, error text and the final result go
 * to the callbacks stored by SetExportEvent, so that should be called first; a callback still null
 * is skipped. CancelExport reaches only the most recent export, through the shared _Cancel source.
 * The clip helpers choose the professional or the simple timeline by port, for audio trimming and
 * for the export length.
 */
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.DependencyInjection;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Export;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;
using SelneTro.ProjectService.ProfessionalTrack.Models;
using SelneTro.ProjectService.TrackOper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Export
{
    /// <summary>
    /// Export presets from Configs/ExportConfig.json, the export itself on an engine port with its progress,
    /// time taken, error and completion reported to the callbacks set in SetExportEvent, and cancelling it.
    /// </summary>
    internal class ExportController
    {
        /// <summary>
        /// The callbacks below are read each time they fire, not copied when an export starts, so
        /// calling SetExportEvent mid-export redirects the running export's reports.
        /// </summary>
        private ILog _Logger;
        private IPCContainer _IPCContainer;
        private IFFmpeg _FFmpeg;
        private Action<bool> _ExportComplete;
        private Action<string> _ExportError;
        private Action<double> _ExportPercentage;
        private Action<string> _ExportTakeTime;
        /// <summary>
        /// Replaced by each ExportAsync; CancelExport does nothing before the first export.
        /// </summary>
        private CancellationTokenSource _Cancel;

        /// <summary>
        /// Resolves the logger, the IPC container and the ffmpeg service from the running WPF
        /// application; the internal constructor takes them directly.
        /// </summary>
        public ExportController() : this(Application.Current.GetService<ILog>(), Application.Current.GetService<IPCContainer>(), Application.Current.GetService<IFFmpeg>())
        {
        }

        internal ExportController(ILog logger, IPCContainer container, IFFmpeg ffmpeg)
        {
            _Logger = logger;
            _IPCContainer = container;
            _FFmpeg = ffmpeg;
        }

        public void SetExportEvent(Action<bool> exportComplete, Action<string> exportErrorAction, Action<double> exportPercentageAction, Action<string> exportTakeTimeAction)
        {
            _ExportComplete = exportComplete;
            _ExportError = exportErrorAction;
            _ExportPercentage = exportPercentageAction;
            _ExportTakeTime = exportTakeTimeAction;
        }

        /// <summary>
        /// A null ratio model passes a null name to GetPlatforms.
        /// </summary>
        public List<ExportConfigPlatformType> LoadExportConfig(AspectRatioModel ratioModel)
        {
            return ExportConfig.Load(PathUtils.ConfigAppPath).GetPlatforms(ratioModel?.Name);
        }

        /// <summary>
        /// Calls ExportConfig.Load on every call, including the fallback in ExportAsync and the
        /// check in CanTrimAudio.
        /// </summary>
        public double GetDefauleFrameRate()
        {
            return ExportConfig.Load(PathUtils.ConfigAppPath).FrameRate;
        }

        public List<ExportConfigDecoderItem> GetPlatformVideoDecoder(ExportConfigPlatformType platformType)
        {
            return ExportConfig.Load(PathUtils.ConfigAppPath).GetVideoDecoders(platformType);
        }

        public void CancelExport()
        {
            _Cancel?.Cancel();
        }

        /// <summary>
        /// Runs the export in the background. Progress and the time taken so far are reported at each new percentage;
        /// a failure is reported to the error callback; completion gets true only when the file has been written.
        /// </summary>
        public Task ExportAsync(string savePath, ExportConfigPlatformType platformType, TypeItem platFormTypeItem, ExportConfigAudioDecoder audioDecoder,
            ExportConfigDecoderItem videoDecoderItem, double exportSize, string exportDuration, bool isTemplateExport,
            bool isVideo, EPort port, AspectRatioModel ratioModel, bool isTrimAudio)
        {
            // Preset values of zero or below fall back. A missing or zero frame rate takes the
            // config default. A zero preset audio bitrate takes the decoder's, e.g. 0 with a
            // decoder at 192000 gives 192000, and 0 when there is no decoder. Length is set only
            // when trimming, to the end of the port's video clips; otherwise it is 0.
            var content = new ExportContent
            {
                SavePath = savePath, Format = platformType?.Name, IsVideo = isVideo, IsTemplate = isTemplateExport, Ratio = ratioModel?.Name,
                Width = platFormTypeItem?.Width ?? 0, Height = platFormTypeItem?.Height ?? 0,
                FrameRate = platFormTypeItem?.FrameRate > 0 ? platFormTypeItem.FrameRate : GetDefauleFrameRate(),
                VideoBitrate = platFormTypeItem?.VideoBitrate ?? 0, VideoCodec = videoDecoderItem?.Codec,
                AudioBitrate = platFormTypeItem?.AudioBitrate > 0 ? platFormTypeItem.AudioBitrate : audioDecoder?.Bitrate ?? 0,
                AudioCodec = audioDecoder?.Codec, SampleRate = audioDecoder?.SampleRate ?? 0, Channels = audioDecoder?.Channels ?? 0,
                Length = isTrimAudio ? ExportConfig.VideoEnd(Videos(port)) : 0
            };
            // Kept in a local so this run keeps its own token even after a later ExportAsync
            // replaces _Cancel.
            var cancel = _Cancel = new CancellationTokenSource();
            return Task.Run(() =>
            {
                // Started inside the task, so the reported time excludes the wait for a pool
                // thread; 75 seconds is shown as "00:01:15".
                Stopwatch watch = Stopwatch.StartNew();
                // Stays false when Export throws, so a failure gives the error callback first and
                // then completion with false; completion fires once per run either way.
                bool complete = false;
                try
                {
                    // The percentage callback runs on whatever thread Export reports from, and the
                    // error and completion callbacks run on a pool thread, so a view must marshal
                    // to its own thread.
                    complete = _FFmpeg.Export(port, content, percent =>
                    {
                        _ExportPercentage?.Invoke(percent);
                        _ExportTakeTime?.Invoke(watch.Elapsed.ToString(@"hh\:mm\:ss"));
                    }, cancel.Token);
                }
                catch (Exception ex)
                {
                    _Logger?.Log(LogType.ERROR, "export failed: " + savePath, ex);
                    _ExportError?.Invoke(ex.Message);
                }
                _ExportComplete?.Invoke(complete);
            });
        }

        public double CalcExportSize(TypeItem platFormTypeItem, string exportDuration)
        {
            return ExportConfig.CalcExportSize(platFormTypeItem, exportDuration);
        }

        public bool StartConsumer(EPort port)
        {
            // Sends CM_CONSUMER_START to the port and converts the engine's answer with ToBoolean;
            // StopConsumer is the same with CM_CONSUMER_STOP.
            return _IPCContainer.Send(port, _IPCContainer.BuildCommand(MovieCommand.CM_CONSUMER_START, null, true), 10000).ToBoolean();
        }

        public bool StopConsumer(EPort port)
        {
            return _IPCContainer.Send(port, _IPCContainer.BuildCommand(MovieCommand.CM_CONSUMER_STOP, null, true), 10000).ToBoolean();
        }

        /// <summary>The material's image (its frame at In) written as a PNG in the temp folder; its path, or "" when it fails.</summary>
        public string ConverImage(MaterialModel material)
        {
            // Falls back to the preview file when the source file is no longer on disk.
            string source = File.Exists(material.SourceFileAddress) ? material.SourceFileAddress : material.PreviewPath;
            // The material ID names the file, so a material exported twice overwrites its earlier
            // PNG; without an ID, a fresh 32-digit GUID gives a new file each time.
            string outPath = Path.Combine(PathUtils.TempFilesCachPath, (material.ID ?? Guid.NewGuid().ToString("N")) + ".png");
            return _FFmpeg.FrameToImage(source, material.In, outPath, 0, 0) ? outPath : string.Empty;
        }

        /// <summary>Whether the port's timeline's audio runs past its video; maxTime is the video's length in seconds.</summary>
        public bool CanTrimAudio(EPort port, out int maxTime)
        {
            // Uses the config's default frame rate, not the rate chosen for the export.
            return ExportConfig.CanTrimAudio(Videos(port), Audios(port), GetDefauleFrameRate(), out maxTime);
        }

        /// <summary>The video and the audio clips of the port's timeline: the professional one for ProfessionalBatchProcessor, else the simple track's.</summary>
        private static IEnumerable<AddClipContent> Videos(EPort port) =>
            port == EPort.ProfessionalBatchProcessor ? ProClips(ProTrackType.Media) : TrackUtil.Timeline._videos;

        /// <summary>
        /// On the simple track, audio entries without ClipData are skipped.
        /// </summary>
        private static IEnumerable<AddClipContent> Audios(EPort port) =>
            port == EPort.ProfessionalBatchProcessor ? ProClips(ProTrackType.Audio) : TrackUtil.Timeline._Audios.Select(a => a.ClipData).Where(c => c != null);

        /// <summary>
        /// Flattens every track of the given type, in track order, into one clip sequence.
        /// </summary>
        private static IEnumerable<AddClipContent> ProClips(ProTrackType type) => TrackLogic.Timeline.Tracks.Where(t => t.Type == type).SelectMany(t => t.Clips);
    }
}

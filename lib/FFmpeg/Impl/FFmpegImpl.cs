using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using SelneTro.Communication;
using SelneTro.Communication.ITF;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models.Model.Export;

namespace SelneTro.FFmpeg.Impl
{
    public class FFmpegImpl : IFFmpeg
    {
        private readonly ILog _log;
        private readonly IPCContainer _container;

        public FFmpegImpl(ILog log, IPCContainer container)
        {
            _log = log;
            _container = container;
        }

        /// <summary>Has the engine write the frame of the source file as an image (width/height 0: the source's size).</summary>
        public bool FrameToImage(string sourceFile, int frame, string imageOutPath, int width, int height)
        {
            if (!File.Exists(sourceFile))
                return false;
            var content = new { FileName = sourceFile, Position = frame, OutFile = imageOutPath, Width = width, Height = height };
            return _container.Send(EPort.ResourcePort, _container.BuildCommand(MovieCommand.CM_FFMPEG_FRAME_TO_IMAGE, content, true), 30000).ToBoolean();
        }

        /// <summary>
        /// Starts the export on the port's engine and polls its progress until it is done (true), cancelled through the
        /// token or by the engine (false) or fails (throws with the engine's message). Each new percentage is reported.
        /// </summary>
        public bool Export(EPort port, ExportContent content, Action<double> percentage, CancellationToken token)
        {
            if (!_container.Send(port, _container.BuildCommand(MovieCommand.CM_EXPORT_START, content, true), 10000).ToBoolean())
                throw new InvalidOperationException("The engine refused the export to " + content.SavePath);
            _log?.Log(LogType.INF, $"export to {content.SavePath} started on {port}.");
            double last = -1;
            while (true)
            {
                if (token.IsCancellationRequested)
                {
                    _container.Send(port, _container.BuildCommand(MovieCommand.CM_EXPORT_CANCEL, null, true), 10000);
                    return false;
                }
                var progress = JsonConvert.DeserializeObject<ExportProgress>(_container.Send(port, _container.BuildCommand(MovieCommand.CM_EXPORT_GET_PROGRESS, null, true), 10000));
                if (progress.Percent != last)
                    percentage?.Invoke(last = progress.Percent);
                if (progress.State == "Done")
                    return true;
                if (progress.State == "Error")
                    throw new InvalidOperationException(progress.Message);
                if (progress.State == "Cancelled")
                    return false;
                token.WaitHandle.WaitOne(100);
            }
        }
    }
}

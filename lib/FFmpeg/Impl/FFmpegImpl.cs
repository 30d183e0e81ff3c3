using System;
using SelneTro.Communication.ITF;
using SelneTro.FFmpeg.ITF;
using SelneTro.LogFactory.ITF;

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

        public bool FrameToImage(string sourceFile, int frame, string imageOutPath, int width, int height) => throw new NotImplementedException();
    }
}

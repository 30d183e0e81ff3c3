/*
 * Declares frame-to-image extraction and export; FFmpegImpl implements both by sending engine
 * commands through the IPC container.
 */
using System;
using System.Threading;
using SelneTro.Communication;
using SelneTro.Models.Model.Export;

namespace SelneTro.FFmpeg.ITF
{
    public interface IFFmpeg
    {
        bool FrameToImage(string sourceFile, int frame, string imageOutPath, int width, int height);
        bool Export(EPort port, ExportContent content, Action<double> percentage, CancellationToken token);
    }
}

namespace SelneTro.FFmpeg.ITF
{
    public interface IFFmpeg
    {
        bool FrameToImage(string sourceFile, int frame, string imageOutPath, int width, int height);
    }
}

namespace SelneTro.Infrastructure.Helpers
{
    /// <summary>Frame arithmetic of the timeline: Out points are inclusive, so a length is Out + 1.</summary>
    public static class TimeConverter
    {
        public static int GetFPSLength(int outFrame) => outFrame + 1;
        /// <summary>The shortest clip the timeline keeps, in frames.</summary>
        public static int GetMinFPS() => 1;
        public static int GetOut(int length) => length - 1;
    }
}

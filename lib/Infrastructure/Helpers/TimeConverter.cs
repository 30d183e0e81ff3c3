using System;

namespace SelneTro.Infrastructure.Helpers
{
    public static class TimeConverter
    {
        public static int GetFPSLength(int outFrame) => throw new NotImplementedException();
        public static int GetMinFPS() => throw new NotImplementedException();
        public static int GetOut(int length) => throw new NotImplementedException();
    }
}

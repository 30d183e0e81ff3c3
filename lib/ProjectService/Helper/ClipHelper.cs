using System;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.Helper
{
    /// <summary>Speed and reverse read from a clip's Resource string, and lengths after a speed change.</summary>
    public static class ClipHelper
    {
        public static double GetSpeed(this string resource) => throw new NotImplementedException();
        public static bool GetIsReverse(this string resource) => throw new NotImplementedException();
        public static double CalculationActualSpeed(double fpsLength, double speed) => throw new NotImplementedException();
        public static int GetSpeedPropertyLength(AddClipContent clip, double speed, bool isAudio = false) => throw new NotImplementedException();
    }
}

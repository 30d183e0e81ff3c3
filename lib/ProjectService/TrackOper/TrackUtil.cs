using System;

namespace SelneTro.ProjectService.TrackOper
{
    public static class TrackUtil
    {
        public static int GetLevel(string trackId) => throw new NotImplementedException();
        public static string GetTextTrackID(int level) => throw new NotImplementedException();
    }
}

using System;

namespace SelneTro.ProjectService.ProfessionalTrack.Logic.Track
{
    public class TrackLogic : IDisposable
    {
        public static int GetMaterialTrackMaxCount() => throw new NotImplementedException();

        public static int GetAudioTrackMaxCount() => throw new NotImplementedException();

        public bool CanDeleteEmptyTrack() => throw new NotImplementedException();

        public void Dispose() => throw new NotImplementedException();
    }
}

/*
 * A shared instance that reads and writes the static TrackLogic.SliceRelational, so every caller
 * sees one process-wide value.
 */
using SelneTro.ProjectService.ProfessionalTrack.Logic.Track;

namespace SelneTro.Bridge.Models.ProfessionalEntity.SystemTempConfig
{
    public class SystemTempConfig
    {
        public static SystemTempConfig Instance { get; } = new SystemTempConfig();

        public bool GetSliceRelational() => TrackLogic.SliceRelational;

        public void SetSliceRelational(bool value) => TrackLogic.SliceRelational = value;
    }
}

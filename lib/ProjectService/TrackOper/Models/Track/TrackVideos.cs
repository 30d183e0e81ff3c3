using System.Collections.Generic;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Models.Track
{
    /// <summary>The clips of a project's video track.</summary>
    public class TrackVideos : List<AddClipContent>
    {
    }
}

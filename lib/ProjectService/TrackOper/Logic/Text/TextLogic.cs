using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.ProjectService.TrackOper.Logic.Text
{
    /// <summary>Text clips of the simple track.</summary>
    public class TextLogic : IDisposable
    {
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, int startTime, int duration, int trackLevel) => throw new NotImplementedException();
        public CommandModel AddClip(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel DeleteClip(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel AlterClip(AddClipContent clip, string srcTrackId = null) => throw new NotImplementedException();
        public CommandModel AlterTrack(AddClipContent clip, int trackLevel) => throw new NotImplementedException();
        public CommandModel MoveClip(AddClipContent clip, int destTime, string destTrackId) => throw new NotImplementedException();
        public CommandModel TrimClip(AddClipContent clip, int alignment, int distance) => throw new NotImplementedException();
        public bool Exists(AddClipContent clip) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}

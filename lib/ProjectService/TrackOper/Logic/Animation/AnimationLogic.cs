using System;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.ProjectService.TrackOper.Logic.Animation
{
    /// <summary>Text-animation clips of the simple track.</summary>
    public class AnimationLogic : IDisposable
    {
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(MaterialModel material, int startTime, int duration, int trackLevel) => throw new NotImplementedException();
        public Tuple<AddClipContent, CommandModel> AddClipByMaterial(AddClipContent source, int startTime, int duration, int trackLevel) => throw new NotImplementedException();
        public CommandModel AddClip(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel DeleteClip(AddClipContent clip) => throw new NotImplementedException();
        public CommandModel AlterClip(AddClipContent clip, string srcTrackId = null) => throw new NotImplementedException();
        public CommandModel AlterTrack(AddClipContent clip, int trackLevel) => throw new NotImplementedException();
        public CommandModel MoveClip(AddClipContent clip, int destTime, string destTrackId) => throw new NotImplementedException();
        public CommandModel TrimClip(AddClipContent clip, int alignment, int changed) => throw new NotImplementedException();
        public CommandModel EditProperty(AddClipContent clip, ResizeEditPropertiesModel src, ResizeEditPropertiesModel dest) => throw new NotImplementedException();
        public bool Exists(AddClipContent clip) => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}

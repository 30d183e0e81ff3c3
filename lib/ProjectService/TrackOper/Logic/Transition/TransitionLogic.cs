using System;
using System.Collections.Generic;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models.Model.RatioModel;

namespace SelneTro.ProjectService.TrackOper.Logic.Transition
{
    /// <summary>The track a transition sits on.</summary>
    public enum TransitionCategory
    {
        Video
    }

    /// <summary>Transitions between the media clips of the simple track.</summary>
    public class TransitionLogic : IDisposable
    {
        public Tuple<AddTransitionContent, CommandModel> AddTransition(MaterialModel material, double duration, TransitionType type, int index) => throw new NotImplementedException();
        public CommandModel AddTransition(AddTransitionContent transition) => throw new NotImplementedException();
        public CommandModel DeleteTransition(AddTransitionContent transition) => throw new NotImplementedException();
        public CommandModel ReplaceTransition(AddTransitionContent transition, MaterialModel material) => throw new NotImplementedException();
        public CommandModel EditProperty(AddTransitionContent src, AddTransitionContent dest) => throw new NotImplementedException();
        public AddTransitionContent CreateTransitionOfProperty(MaterialModel material, double duration, TransitionType type, int index, string id) => throw new NotImplementedException();
        public string CreateThumbImage(MaterialModel material) => throw new NotImplementedException();
        public bool CanApplyTransionType(MaterialModel material, double duration, TransitionType type, int index) => throw new NotImplementedException();
        public bool CanMoveTransition(AddTransitionContent transition, int toIndex) => throw new NotImplementedException();
        public bool TransitionsExist(MaterialModel material, string clipAId) => throw new NotImplementedException();
        public AddTransitionContent FindTransition(string clipAId, string clipBId) => throw new NotImplementedException();
        public Tuple<AddClipContent, AddClipContent> FindTransitionABClip(AddTransitionContent transition) => throw new NotImplementedException();
        public AddTransitionContent FindTransitionByMediaIndex(int index) => throw new NotImplementedException();
        public List<AddTransitionContent> GetAllTransition() => throw new NotImplementedException();
        public CommandModel SetAspectRatio(AspectRatioModel ratio) => throw new NotImplementedException();
        public CommandModel UpdateAllVideoTransition() => throw new NotImplementedException();
        public void Dispose() => throw new NotImplementedException();
    }
}

using System.Collections.Generic;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Transition
{
    /// <summary>A transition to move to the pair after its track's clip at ToIndex.</summary>
    public class MoveTransitionEntity
    {
        public AddTransitionContent TransitionContent { get; set; }
        public int ToIndex { get; set; }
    }

    /// <summary>A transition material for every pair of neighbouring clips of the main track.</summary>
    public class TransitionApplyToAllEntity
    {
        public MaterialModel Material { get; set; }
    }

    /// <summary>A transition material for the pair after each clip named.</summary>
    public class TransitionApplyToSelectedEntity
    {
        public MaterialModel Material { get; set; }
        public List<string> Ids { get; set; }
    }
}

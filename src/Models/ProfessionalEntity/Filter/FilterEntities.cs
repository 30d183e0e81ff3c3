using System.Collections.Generic;
using SelneTro.Models;

namespace SelneTro.Bridge.Models.ProfessionalEntity.Filter
{
    /// <summary>A filter or effect material for every media clip.</summary>
    public class FilterApplyToAllEntity
    {
        public MaterialModel Material { get; set; }
    }

    /// <summary>A filter or effect material for the media clips named.</summary>
    public class FilterApplyToSelectedEntity
    {
        public MaterialModel Material { get; set; }
        public List<string> Ids { get; set; }
    }
}

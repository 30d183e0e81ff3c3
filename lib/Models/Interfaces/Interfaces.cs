/*
 * Contracts for a material category with a name, a default flag and a settable count, and for
 * typed timeline items.
 */
using SelneTro.Models.Model.EnumType;

namespace SelneTro.Models.Interfaces
{
    public interface ICategory
    {
        string CategoryName { get; }
        bool Default { get; }
        int Count { get; set; }
    }

    public interface ITimeLineItem
    {
        TimeLineItemType TimeLineItemType { get; }
        object ContentData { get; }
    }
}

/*
 * Contract for recording a user behavior event, passed as a RecordBaseModel.
 */
using SelneTro.GAService.Models;

namespace SelneTro.GAService.ITF
{
    public interface IGAService
    {
        void RecordBehavior(RecordBaseModel model);
    }
}

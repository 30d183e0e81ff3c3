/*
 * Contracts for loading ad messages and for recording a run's start and end.
 */
namespace SelneTro.Bll.Interfaces
{
    public interface IAdMessageService
    {
        void LoadMessage();
    }

    public interface IRunRecordService
    {
        void RecordRunStart();
        void RecordRunEnd();
    }
}

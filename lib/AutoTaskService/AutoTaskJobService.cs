/*
 * An empty job-service contract, and an implementation that only keeps the count given to its
 * constructor.
 */
namespace SelneTro.AutoTaskService
{
    public interface IAutoTaskJobService { }

    public class AutoTaskJobService : IAutoTaskJobService
    {
        private readonly int _count;

        public AutoTaskJobService(int count)
        {
            _count = count;
        }
    }
}

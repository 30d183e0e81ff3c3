/*
 * RotateFlipStateManager implements IRotateFlipStateManager with no members of its own;
 * ThumbManager implements IThumb, keeping the logger and cache path given to its constructor.
 */
using SelneTro.AutoTaskService.Interfaces;
using SelneTro.LogFactory.ITF;
using SelneTro.ProjectService.Storage.Repostories;

namespace SelneTro.ElementsManager.Impl
{
    public class RotateFlipStateManager : IRotateFlipStateManager
    {
    }

    public class ThumbManager : IThumb
    {
        private readonly ILog _log;
        private readonly string _thumbCachePath;

        public ThumbManager(ILog log, string thumbCachePath)
        {
            _log = log;
            _thumbCachePath = thumbCachePath;
        }
    }
}

/*
 * Adds the project's placeholder clip as an undoable command. Execute asks MediaLogic to add a
 * placeholder of the stored length, and UnExecute asks it to delete the placeholder. Each call
 * opens and disposes its own MediaLogic. The completion hooks do nothing here.
 */
namespace SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia
{
    using SelneTro.Bridge.Models;
    using SelneTro.Communication;
    using System;
    using SelneTro.ProjectService.TrackOper.Logic.Media;
    using SelneTro.ProjectService;
    using SelneTro.Models.JsonModels;
    using SelneTro.Models;
    using SelneTro.Infrastructure.Helpers;

    internal class AddPlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Length passed to MediaLogic.AddPlaceholder. It is fixed at construction, so a redo adds
        /// a placeholder of the same length again.
        /// </summary>
        private int _duration;

        public AddPlaceholderMediaCommand(int duration, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            _duration = duration;
            _afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
        }

        public override void AfterCPPCmd(string msg)
        {
            // 暂未定义CPP错误类型
        }

        public override void AfterExecuteCmd()
        {
        }

        public override CommandModel Execute()
        {
            return Add();
        }

        public override CommandModel UnExecute()
        {
            return Delete();
        }

        private CommandModel Add()
        {
            using (var bll = new MediaLogic())
            {
                return bll.AddPlaceholder(_duration);
            }
        }

        private CommandModel Delete()
        {
            using (var bll = new MediaLogic())
            {
                return bll.DeletePlaceholder();
            }
        }
    }
}

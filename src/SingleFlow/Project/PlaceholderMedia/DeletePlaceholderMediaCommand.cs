/*
 * Removes the placeholder clip as an undoable command. Before anything is deleted, the constructor
 * records the existing placeholder's duration, so UnExecute can recreate it at the same length
 * through MediaLogic.AddPlaceholder. Each call opens and disposes its own MediaLogic.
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

    internal class DeletePlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Length of the placeholder as it was when the command was built. It is only used to
        /// rebuild the placeholder on undo.
        /// </summary>
        private int _duration;

        public DeletePlaceholderMediaCommand(Action<ProjectOperEntity> afterExecCmd,bool isBatchUpdate = false)
        {
            _afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            // Must run before any Execute, because after the deletion there is no placeholder left
            // to read the length from.
            Init();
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
            return Delete();
        }

        public override CommandModel UnExecute()
        {
            return Add();
        }

        private void Init()
        {
            using (var bll = new MediaLogic())
            {
                var placeholder = bll.GetPlaceholder();
                _duration = placeholder.Duration;
            }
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

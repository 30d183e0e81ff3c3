/*
 * Changes the placeholder clip's length as an undoable command. The constructor reads the current
 * placeholder's duration at once, so the undo target is the length at the moment the command is
 * built, not when it first runs. Execute and UnExecute then apply the new length or the remembered
 * one through the same MediaLogic call.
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

    internal class AlterPlaceholderMediaCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private int _desDuration;
        private int _srcDuration;

        public AlterPlaceholderMediaCommand(int duration, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            _desDuration = duration;
            _afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            // Captures the pre-change length for UnExecute. A placeholder must exist at this
            // point, because its Duration is read directly.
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
            return AlterPlaceholder(_desDuration);
        }

        public override CommandModel UnExecute()
        {
            return AlterPlaceholder(_srcDuration);
        }

        private void Init()
        {
            using (var bll = new MediaLogic())
            {
                var placeholder = bll.GetPlaceholder();
                _srcDuration = placeholder.Duration;
            }
        }

        public CommandModel AlterPlaceholder(int duration)
        {
            using (var bll = new MediaLogic())
            {
                return bll.AlterPlaceholder(duration);
            }
        }
    }
}

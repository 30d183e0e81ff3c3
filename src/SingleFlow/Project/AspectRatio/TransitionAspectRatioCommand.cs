/*
 * Builds the transition-side commands for an aspect ratio change without touching the project
 * ratio itself. It records the current ratio at construction. Execute asks TransitionLogic for
 * commands for the new ratio, and UnExecute does the same for the recorded one. Its callbacks do
 * nothing, so the owning command does the reporting.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.AspectRatio
{
    class TransitionAspectRatioCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        private AspectRatioModel _NewAspectRatio;

        private AspectRatioModel _OldAspectRatio;

        AspectRatioLogic _LogicAspectRatio;

        public TransitionAspectRatioCommand(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
        {
            _NewAspectRatio = aspectRatio;
            _afterExecCmd = afterExecCmd;
            Init();
        }

        private void Init()
        {
            _LogicAspectRatio = new AspectRatioLogic();

            // Captured at construction, so undo returns to the ratio in effect before this change.
            _OldAspectRatio = _LogicAspectRatio.CurrentAspectRatio();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override void AfterExecuteCmd()
        {
        }

        public override CommandModel Execute()
        {
            return SetAspectRatio(_NewAspectRatio);
        }

        public override CommandModel UnExecute()
        {
            return SetAspectRatio(_OldAspectRatio);
        }

        /// <summary>
        /// A new TransitionLogic is created for each call and disposed after it returns the
        /// commands.
        /// </summary>
        private CommandModel SetAspectRatio(AspectRatioModel aspectRatio)
        {
            using (var logic = new TransitionLogic())
            {
                return logic.SetAspectRatio(aspectRatio);
            }
        }

    }
}

/*
 * Changes the project's aspect ratio as an undoable command. At construction it records the
 * current ratio as the old one and builds a TransitionAspectRatioCommand for the same target.
 * Execute stores the new ratio through AspectRatioLogic and returns the transition command's
 * result. UnExecute does the same with the old ratio. AfterExecuteCmd refreshes the project and
 * reports AfterChangeAspectRatio with whichever ratio the last call applied.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.Model.RatioModel;
using SelneTro.ProjectService.TrackOper.Logic.AspectRatio;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.AspectRatio
{
    class AspectRatioCommand : BaseCommand
    {
        private Action<ProjectOperEntity> _afterExecCmd;

        private AspectRatioModel _NewAspectRatio;

        private AspectRatioModel _OldAspectRatio;

        AspectRatioLogic _LogicAspectRatio;

        private string _executeType;

        TransitionAspectRatioCommand _transitionAspect;

        public AspectRatioCommand(AspectRatioModel aspectRatio, Action<ProjectOperEntity> afterExecCmd)
        {
            _NewAspectRatio = aspectRatio;
            _afterExecCmd = afterExecCmd;
            Init();
        }

        /// <summary>
        /// Nothing is changed until Execute, so the ratio read here and the one read inside the
        /// transition command are the same pre-change value.
        /// </summary>
        private void Init()
        {
            _transitionAspect = new TransitionAspectRatioCommand(_NewAspectRatio, _afterExecCmd);

            _LogicAspectRatio = new AspectRatioLogic();

            _OldAspectRatio = _LogicAspectRatio.CurrentAspectRatio();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            ProjectOperEntity projectOperEntity = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterChangeAspectRatio
            };

            // After undo, the old ratio is reported so listeners see the restored value.
            if (this._executeType == "Execute")
            {
                projectOperEntity.AspectRatio = _NewAspectRatio;
            }
            else
            {
                projectOperEntity.AspectRatio = _OldAspectRatio;
            }


            if (_afterExecCmd != null)
            {
                _afterExecCmd(projectOperEntity);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            // The project ratio is stored first, then the transition commands for it are returned
            // as this command's result.
            UpdateProjectAspectRatio(_NewAspectRatio);

            return _transitionAspect.Execute();
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            UpdateProjectAspectRatio(_OldAspectRatio);

            return _transitionAspect.UnExecute();
        }

        private void UpdateProjectAspectRatio(AspectRatioModel destAspectRatio)
        {
            _LogicAspectRatio.SetAspectRatio(destAspectRatio);
        }

    }
}

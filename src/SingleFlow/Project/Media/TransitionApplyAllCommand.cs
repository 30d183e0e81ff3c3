/*
 * Applies one transition material to many clip pairs in a single undoable step. At construction
 * the use is logged and one AddTransitionCommand is built for each adjacent pair: every pair on
 * the track when no clips are given, otherwise each given clip with the clip after it. Pairs with
 * a missing clip, or a clip whose material is not found, are skipped, and all pairs use the
 * Overlap type with duration 1. The inner commands run as batch updates, so AfterExecuteCmd
 * gathers their results into one AfterTransitionApplyAll report and then sends the selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.EnumType;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.Models;
using System;
using System.Collections.Generic;
using SelneTro.GAService.Models;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class TransitionApplyAllCommand : BaseCommand
    {

        private Action<ProjectOperEntity> _afterExecCmd;
        private MaterialModel _stMaterial;
        private string _executeType;
        /// <summary>
        /// Clips chosen by the user; null or empty means every clip pair gets the transition.
        /// </summary>
        private List<AddClipContent> _lstMedia;


        private List<AddTransitionCommand> _lstAddTransitionCommand;

        /// <summary>
        /// Clips to reselect afterwards; only the selected-clips path adds to it.
        /// </summary>
        private SelectionEneity _selectionEneity;

        private int _currentPoint;

        public TransitionApplyAllCommand(
            MaterialModel stMaterial,
            List<AddClipContent> lstMedia = null,
            Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            _lstMedia = lstMedia;
            _selectionEneity = new SelectionEneity();
            InitCommand();
        }

        #region 公共方法

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var rtnCmd = new CommandModel();
            // Runs the pairs in list order and merges their command models into one.
            foreach (var item in _lstAddTransitionCommand)
            {
                var cmd = item.Execute();
                rtnCmd.Combine(cmd);
            }
            return rtnCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var rtnCmd = new CommandModel();
            foreach (var item in _lstAddTransitionCommand)
            {
                var cmd = item.UnExecute();
                rtnCmd.Combine(cmd);
            }
            return rtnCmd;
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            var transLst = new List<ProjectOperEntity>();
            // Each inner AfterExecuteCmd only fills ProjectOper, because it was built as a batch
            // update; a pair whose transition could not be added leaves it null and is left out.
            foreach (var item in _lstAddTransitionCommand)
            {
                item.AfterExecuteCmd();
                if(item.ProjectOper != null)
                    transLst.Add(item.ProjectOper);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterTransitionApplyAll,
                Tag = transLst
            });

            // Sent after the batch report.
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            foreach (var item in _lstAddTransitionCommand)
            {
                item.AfterCPPCmd(msg);
            }
        }
        #endregion

        #region 保护方法
        private void InitCommand()
        {
            // Logs once per command at construction, not on each Execute or redo.
            RecodeOperate(_stMaterial);
            _lstAddTransitionCommand = new List<AddTransitionCommand>();
            if (_lstMedia == null || _lstMedia.Count == 0)
            {
                InitApplyAllCommand();
            }
            else
            {
                InitApplySelectedCommand();
            }
        }

        private void RecodeOperate(MaterialModel material)
        {
            // Both loggers are optional and are skipped when null.
            _userOperate?.MeterialOperate(UserOperateLogType.Transition, material.DisplayName, OperateCommand.Invalid, $"Use Transit:{material.DisplayName}");
            _gAService?.RecordBehavior(new UserTransitionsMaterial(material.DisplayName));
        }

        private void InitApplyAllCommand()
        {

            List<AddClipContent> allClip = null;
            using (var mediaLogic = new MediaLogic())
            {
                allClip = mediaLogic.GetAllClip();
            }
            TransitionType transitionType = TransitionType.Overlap;
            double duration = 1;
            // For three clips this builds pairs (0,1) and (1,2); the last clip has no B and is
            // skipped. The loop position i is passed as the index of clip A.
            for (int i = 0; i < allClip.Count; i++)
            {
                var clipContentA = allClip[i];
                AddClipContent clipContentB = null;
                if (i + 1 < allClip.Count)
                {
                    clipContentB = allClip[i + 1];
                }
                if (clipContentA == null || clipContentA.RawModel.IsNotFound || clipContentB==null ||clipContentB.RawModel.IsNotFound)
                {
                    continue;
                }
                _lstAddTransitionCommand.Add(new AddTransitionCommand(
                    clipContentA,
                    clipContentB,
                    _stMaterial,
                    transitionType,
                    duration,
                    i,
                    _afterExecCmd, true));
            }
        }
        private void InitApplySelectedCommand()
        {
            var tranType = TransitionType.Overlap;
            double duration = 1;
            using (var mLogic = new MediaLogic()) 
            {
                foreach (var clipA in _lstMedia)
                {

                    var index = clipA.Index;
                    var clipContentA = clipA;
                    // B is looked up by track position rather than taken from the list, so it can
                    // be a clip that was not selected.
                    var clipContentB = mLogic.FindByIndex(index + 1);
                    if (clipContentA != null && !clipContentA.RawModel.IsNotFound && clipContentB != null && !clipContentB.RawModel.IsNotFound)
                    {
                        _lstAddTransitionCommand.Add(new AddTransitionCommand(
                        clipContentA,
                        clipContentB,
                        _stMaterial,
                        tranType,
                        duration,
                        index,
                        _afterExecCmd, true));
                    }
                    // Every selected clip is reselected, including ones that got no transition.
                    _selectionEneity.AddClips.Add(clipA);
                }

            }
           
        }

        private void SetSelection()
        {
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
        #endregion
    }
}

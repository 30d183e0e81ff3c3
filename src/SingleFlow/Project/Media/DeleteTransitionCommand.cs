/*
 * Removes one transition as an undoable command and re-adds the same content on undo. At
 * construction it builds a thumbnail from the transition's material and looks up the clip before
 * the transition to fix two seek positions: that clip's begin time for use after a delete, and a
 * time near its end for use after undo. The end time is adjusted by transition type. Execute and
 * UnExecute set _executeType, SeekFrame and Selection. AfterExecuteCmd then reports a delete or an
 * add to the callback, so it belongs after one of them.
 */
using System;
using CommunicationModels = SelneTro.Communication;
using SelneTro.Communication;
using BridgeModels = SelneTro.Bridge.Models;
using EnumType = SelneTro.Models.Model.EnumType;
using Models = SelneTro.Models.JsonModels;
using ProjectServiceLogic = SelneTro.ProjectService.TrackOper.Logic;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 删除转场
    /// </summary>
    class DeleteTransitionCommand : BridgeModels.BaseCommand
    {
        /// <summary>
        /// Captured at construction; both the delete and the re-add use this same content.
        /// </summary>
        Models::AddTransitionContent _transitionContent;
        System.Action<BridgeModels.ProjectOperEntity> _afterExecCmd;
        SelneTro.Models.MaterialModel _srcMaterial;
        string _executeType;
        /// <summary>
        /// Public selection: null after a delete, and the transition itself after undo.
        /// </summary>
        public Models::AddTransitionContent Selection;
        /// <summary>
        /// Created once at construction and sent as the Tag when undo re-adds the transition.
        /// </summary>
        string _thumbImage;
        /// <summary>
        /// Begin time of clip A; stays 0 when no clip A is found.
        /// </summary>
        int _beginTime;
        /// <summary>
        /// Seek target after undo, from CalcSeekTime; stays 0 when no clip A is found.
        /// </summary>
        int _endTime;

        int _seekFrame;
        public int SeekFrame { get => _seekFrame; }

        public DeleteTransitionCommand(Models::AddTransitionContent transitionContent, Action<BridgeModels.ProjectOperEntity> afterExecCmd = null)
        {
            _transitionContent = transitionContent;
            _afterExecCmd = afterExecCmd;
            FindTransitionMaterial();
        }

        /// <summary>
        /// 对转场执行完cmd操作后执行
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // Defaults to an add report carrying the thumbnail, which is what undo sends; a call
            // before any run sends the same.
            BridgeModels::ProjectOperEntity projectOperEntity = new BridgeModels::ProjectOperEntity() { Status = BridgeModels::ProjectOperStatus.TransitionAdd, TransitionContent = _transitionContent };
            string strTransitionImage = _thumbImage;
            // After a delete, the status becomes TransitionDelete and the Tag is cleared.
            if (_executeType == "Execute")
            {
                strTransitionImage = null;
                projectOperEntity.Status = BridgeModels::ProjectOperStatus.TransitionDelete;
            }
            projectOperEntity.Tag = strTransitionImage;
            _afterExecCmd?.Invoke(projectOperEntity);
        }

        /// <summary>
        /// No work is needed on the native message for this command.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        { 
        }

        /// <summary>
        /// 执行删除操作
        /// </summary>
        public override CommunicationModels::CommandModel Execute()
        {
            _executeType = "Execute";
            CommunicationModels::CommandModel stCmd = new CommunicationModels::CommandModel();
            Delete(stCmd);
            // After a delete, the seek goes to the begin time of the clip before the transition.
            _seekFrame = _beginTime;
            Selection = null;
            return stCmd;
        }

        /// <summary>
        /// 执行添加操作
        /// </summary>
        public override CommunicationModels::CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommunicationModels::CommandModel stCmd = new CommunicationModels::CommandModel();
            AddTransition(stCmd);
            // After undo, the seek goes to the type-adjusted end time computed at construction.
            _seekFrame = _endTime;
            Selection = _transitionContent;
            return stCmd;
        }


        void FindTransitionMaterial()
        {
            // The raw material is kept so the thumbnail can be built from it.
            _srcMaterial = _transitionContent.RawModel;

            using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                _thumbImage = transitionLogic.CreateThumbImage(_srcMaterial);

                // Item1 of the returned pair is the clip before the transition; Item2 is not used
                // here.
                var aClips = transitionLogic.FindTransitionABClip(_transitionContent);
                Models::AddClipContent clipA = aClips.Item1;

                // With no clip A, both seek times stay 0.
                if (clipA != null)
                {
                    _beginTime = clipA.BeginTime;
                    _endTime = CalcSeekTime(clipA);
                }
            }
        }

        /// <summary>
        /// Starts from clip A's end time. CENTER adds half of Out, TAIL subtracts half of In, and
        /// other types leave it unchanged. For example, EndTime 300 with CENTER and Out "50" gives
        /// 325, and with TAIL and In "40" gives 280. The halves use integer division, so Out "51"
        /// adds 25. int.Parse throws on text that is not an integer.
        /// </summary>
        int CalcSeekTime(Models::AddClipContent clipA)
        {
            int iSeekFrame = clipA.EndTime;
            if (clipA != null)
            {
                if (_transitionContent.TransitionType == EnumType.TransitionType.CENTER)
                {
                    iSeekFrame = iSeekFrame + int.Parse(_transitionContent.Out)/2;
                }
                else if (_transitionContent.TransitionType == EnumType.TransitionType.TAIL)
                {
                    iSeekFrame = iSeekFrame - int.Parse(_transitionContent.In) / 2;
                }
            }
            return iSeekFrame;
        }

        void AddTransition(CommunicationModels::CommandModel stCmd)
        {
            using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                // Re-adds the stored content and merges the result into the caller's command.
                CommunicationModels::CommandModel stTransitionCmd = transitionLogic.AddTransition(_transitionContent);
                stCmd.Combine(stTransitionCmd);
            }
        }

        void Delete(CommunicationModels::CommandModel stCmd)
        {
            using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                // Deletes the stored transition and merges the result into the caller's command.
                CommunicationModels::CommandModel stTransitionCmd = transitionLogic.DeleteTransition(_transitionContent);
                stCmd.Combine(stTransitionCmd);
            }
        }
    }
}

/*
 * Pastes a list of clips as consecutive new clips starting at a validated index, as one undoable
 * command. Construction clamps the index, builds one MedisAddCommand per clip at rising indexes,
 * sums the durations, and finds the paste begin time. When pasting after an existing clip, it also
 * prepares deletion of the transition at the preceding index. Execute deletes that transition and
 * then adds the clips; UnExecute removes the clips and then restores the transition. Both runs
 * renumber transition relations and merge an update of all video transitions.
 */
using System.Linq;
using Linq = System.Linq;
using Collections = System.Collections.Generic;
using Models = SelneTro.Models.JsonModels;
using BridgeModels = SelneTro.Bridge.Models;
using CommunicationModels = SelneTro.Communication;
using SelneTro.Communication;
using ProjectServiceLogic = SelneTro.ProjectService.TrackOper.Logic;
using ProjectServiceHelper = SelneTro.ProjectService.Helper;
using Newtonsoft.Json;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 粘贴片段
    /// </summary>
    class MedisPasteClipsCommand : BridgeModels.BaseCommand
    {
        //变量
        Collections::List<Models::AddClipContent> _clips;
        /// <summary>
        /// Insertion index after clamping to 0 and passing through ValidMediaIndex.
        /// </summary>
        int _index;
        System.Action<BridgeModels.ProjectOperEntity> _afterExecCmd;
        int _beginTime;
        /// <summary>
        /// Sum of the pasted clips' Duration values; for example, 120 and 80 give 200.
        /// </summary>
        int _duration;
        Collections::List<MedisAddCommand> _commands;
        DeleteTransitionCommand _deleteTransitionCommand;
        /// <summary>
        /// Selection of the first add command, refreshed at the end of each run.
        /// </summary>
        Models::AddClipContent _selectClipContent;
        public int BeginTime { get => _beginTime; }
        public int Duration { get => _duration; }
        public Models::AddClipContent SelectClipContent { get => _selectClipContent; }
        string _executeType;

        public MedisPasteClipsCommand(Collections::List<Models::AddClipContent> addClips, int Index, System.Action<BridgeModels.ProjectOperEntity> afterExecCmd)
        {
            _clips = addClips;
            _afterExecCmd = afterExecCmd;
            _commands = new Collections::List<MedisAddCommand>();
            // Negative indexes become 0 before validation.
            _index = Index > 0 ? Index : 0;
            InitCommand();
        }

        public override void AfterCPPCmd(string msg)
        {
            // The native message goes to the transition delete first, then to each add command in
            // list order.
            if (_deleteTransitionCommand != null)
            {
                _deleteTransitionCommand.AfterCPPCmd(msg);
            }
            foreach (var command in _commands)
            {
                command.AfterCPPCmd(msg);
            }
        }

        public override void AfterExecuteCmd()
        {
            // Hooks mirror the work: after Execute the transition goes first, and after undo the
            // clips go first and the transition last.
            if (_executeType == "Execute")
            {
                if (_deleteTransitionCommand != null)
                {
                    _deleteTransitionCommand.AfterExecuteCmd();
                }
                foreach (var command in _commands)
                {
                    command.AfterExecuteCmd();
                }

            }
            else
            {
                foreach (var command in _commands)
                {
                    command.AfterExecuteCmd();
                }

                if (_deleteTransitionCommand != null)
                {
                    _deleteTransitionCommand.AfterExecuteCmd();
                }
            }

            return;
        }

        public override CommunicationModels.CommandModel Execute()
        {
            _executeType = "Execute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();

            if (_deleteTransitionCommand != null)
            {
                CommunicationModels.CommandModel stTransCmd = _deleteTransitionCommand.Execute();
                stCmd.Combine(stTransCmd);
            }

            foreach (var command in _commands)
            {
                CommunicationModels.CommandModel stClipCmd = command.Execute();
                // Add commands that return null contribute nothing to the merged command.
                if (stClipCmd != null)
                {
                    stCmd.Combine(stClipCmd);
                }
            }

            _selectClipContent = _commands.FirstOrDefault().Selection;
            // Renumbering runs after all clips are added, so it sees their final indexes.
            UpdateTransitionRelationIndex();

            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        public override CommunicationModels.CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();
            
            foreach (var command in _commands)
            {
                CommunicationModels.CommandModel stClipCmd = command.UnExecute();
                if (stClipCmd != null)
                {
                    stCmd.Combine(stClipCmd);
                }
                _selectClipContent = command.Selection;
            }

            if (_deleteTransitionCommand != null)
            {
                // The transition is restored only after every pasted clip has been removed.
                CommunicationModels.CommandModel stTransCmd = _deleteTransitionCommand.UnExecute();
                stCmd.Combine(stTransCmd);
            }

            _selectClipContent = _commands.FirstOrDefault().Selection;
            UpdateTransitionRelationIndex();
            stCmd.Combine(UpdateAllVideoTransition());
            return stCmd;
        }

        void InitCommand()
        {
            // InitMedia must run first because FindBeginTime and InitTransitionCommand read the
            // validated _index.
            InitMedia();
            FindBeginTime();
            InitTransitionCommand();
        }

        void InitMedia()
        {
            int iNewIndex;
            using (var mediaLogic = new ProjectServiceLogic::Media.MediaLogic())
            {
                _index = mediaLogic.ValidMediaIndex(_index);
            }
            iNewIndex = _index;

            _duration = 0;
            foreach (var model in _clips)
            {
                // Clips get consecutive indexes in list order; for example, index 2 with three
                // clips gives 2, 3 and 4.
                var command = CreateMedisAddCommand(model, iNewIndex);
                _commands.Add(command);
                _duration = _duration + model.Duration;
                iNewIndex++;
            }
        }

        void InitTransitionCommand()
        {
            // Only an insertion after an existing clip looks for a transition, found by the media
            // index just before the paste point.
            if (_index > 0)
            {
                Models::AddTransitionContent transitionContent = null;
                using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
                {
                    transitionContent = transitionLogic.FindTransitionByMediaIndex(_index - 1);
                }

                if (transitionContent != null)
                {
                    _deleteTransitionCommand = new DeleteTransitionCommand(transitionContent, _afterExecCmd);
                }
            }
        }

        void FindBeginTime()
        {
            Models::AddClipContent stClip;
            using (var mediaLogic = new ProjectServiceLogic::Media.MediaLogic())
            {
                // When a clip already sits at the insertion index, the paste begins at its begin
                // time.
                stClip = mediaLogic.FindByIndex(_index);
            }

            if (stClip == null)
            {
                using (var trackLogic = new ProjectServiceLogic::Track.TrackLogic())
                {
                    // With no clip at the index, the paste starts one past the track's maximum
                    // time without placeholders; for example, 900 gives 901.
                    _beginTime = trackLogic.GetMaxTimeWhitoutPlaceholder() + 1;
                }
            }
            else
            {
                _beginTime = stClip.BeginTime;
            }
        }

        void UpdateTransitionRelationIndex()
        {
            using (var playListLogic = new ProjectServiceLogic::Track.TrackLogic())
            {
                playListLogic.UpdateTransitionRelationIndex();
            }
        }

        CommunicationModels.CommandModel UpdateAllVideoTransition()
        {
            using (var playListLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                return playListLogic.UpdateAllVideoTransition();
            }
        }

        MedisAddCommand CreateMedisAddCommand(Models::AddClipContent _stClipContent, int newIndex)
        {
            // Each pasted clip keeps its own in, out, speed and direction, parsed from its stored
            // text.
            int iIn = int.Parse(_stClipContent.In);
            int iOut = int.Parse(_stClipContent.Out);
            int iNewIndex = newIndex;
            double doSpeed = ProjectServiceHelper::ClipHelper.GetSpeed(_stClipContent.Resource);
            bool bReversal = _stClipContent.Resource.StartsWith("-");
            // Effects are passed as they are, fades included, unlike the filtering done in a full
            // split.
            Collections::List<Models::AddFilterContent> lstFilterContent = _stClipContent.EffectIds;
            return new MedisAddCommand(_afterExecCmd, _stClipContent.RawModel, lstFilterContent, _stClipContent.AttributeInfo, _stClipContent.AttributeInfo.Brightness,
                _stClipContent.AttributeInfo.Saturation, _stClipContent.AttributeInfo.Contrast, _stClipContent.AttributeInfo.LUT3D,
                iNewIndex, doSpeed, bReversal, _stClipContent.Type, iIn, iOut);
        }
    }
}

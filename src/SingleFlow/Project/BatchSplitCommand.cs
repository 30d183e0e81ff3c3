/*
 * Splits all the given media, audio, animation and text clips at one shared time as a single
 * composite command. The constructor builds one child split command per clip through the
 * type-specific helpers, so the children exist before Execute or UnExecute is called and both
 * reuse them. Execute and UnExecute run the children in the order media, audio, animation, text,
 * and merge each child's CommandModel into one result. After execution the children are notified,
 * the owner's callback gets the batch-split status and a seek time, and one split clip becomes the
 * new selection.
 */
using System;
using System.Collections.Generic;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.Bridge.SingleFlow.Project
{
    class BatchSplitCommand : BaseCommand
    {
        /// <summary>
        /// Optional callback. It is also passed to every child split command, so it may be called
        /// from the children as well as from here.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        int _splitTime;
        List<AddClipContent> _lstMedia;
        List<AddClipContent> _lstText;
        List<AddClipContent> _lstAnimation;
        List<AudioClipContent> _lstAudio;

        /// <summary>
        /// Child commands built once in InitCommand. Their counts drive the seek adjustment and the
        /// selection choice after execution.
        /// </summary>
        List<SplitMediaCommand> _lstSplitMediaCommand;
        List<SplitAnimationCommand> _lstSplitAnimationCommand;
        List<SplitTextCommand> _lstSplitTextCommand;
        List<SplitAudioCommand> _lstSplitAudioCommand;
        /// <summary>
        /// Reused on every SetSelection call and cleared first, so each callback gets only the
        /// latest choice.
        /// </summary>
        SelectionEneity _selectionEneity;

        public BatchSplitCommand(List<AddClipContent> lstMedia, List<AudioClipContent> lstAudio,
            List<AddClipContent> lstText, List<AddClipContent> lstAnimation,
            int splitTime, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _lstMedia = lstMedia;
            _lstAudio = lstAudio;
            _lstText = lstText;
            _lstAnimation = lstAnimation;
            _splitTime = splitTime;
            _afterExecCmd = afterExecCmd;

            // The four input lists must be non-null here, because InitCommand reads Count on each
            // of them.
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // The project is refreshed before any child is notified, so the children's follow-up
            // work sees the refreshed project.
            RefreshProject();
            int seekTime = _splitTime;
            foreach (SplitMediaCommand command in _lstSplitMediaCommand)
            {
                command.AfterExecuteCmd();
            }
            foreach (SplitAudioCommand command in _lstSplitAudioCommand)
            {
                command.AfterExecuteCmd();
            }
            foreach (SplitAnimationCommand command in _lstSplitAnimationCommand)
            {
                command.AfterExecuteCmd();
            }
            foreach (SplitTextCommand command in _lstSplitTextCommand)
            {
                command.AfterExecuteCmd();
            }

            // The seek time is lowered by one only when no media or audio clip was split but at
            // least one text or animation clip was. For example, splitTime 5000 with only text
            // clips gives seekTime 4999. With a video clip in the batch it stays 5000.
            if (_lstSplitMediaCommand.Count == 0 && _lstSplitAudioCommand.Count == 0)
            {
                if (_lstSplitAnimationCommand.Count > 0 || _lstSplitTextCommand.Count > 0)
                {
                    seekTime--;
                }
            }

            // Both notifications carry the same seek time: first the batch-split status, then the
            // request to update the seek frame.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.AfterBatchSplit, SeekTime = seekTime });
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.UpdateSeekFrame, SeekTime = seekTime });
            // The selection is set last, after both seek notifications.
            SetSelection();
        }

        /// <summary>
        /// Forwards the message unchanged to every child, in the same type order used by Execute.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            foreach (SplitMediaCommand command in _lstSplitMediaCommand)
            {
                command.AfterCPPCmd(msg);
            }
            foreach (SplitAudioCommand command in _lstSplitAudioCommand)
            {
                command.AfterCPPCmd(msg);
            }
            foreach (SplitAnimationCommand command in _lstSplitAnimationCommand)
            {
                command.AfterCPPCmd(msg);
            }
            foreach (SplitTextCommand command in _lstSplitTextCommand)
            {
                command.AfterCPPCmd(msg);
            }
        }

        /// <summary>
        /// Each child's CommandModel is merged into one model, so the caller gets a single combined
        /// command for the whole batch.
        /// </summary>
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel model = new CommandModel();
            foreach (SplitMediaCommand command in _lstSplitMediaCommand)
            {
                CommandModel commandModel = command.Execute();
                model.Combine(commandModel);
            }
            foreach (SplitAudioCommand command in _lstSplitAudioCommand)
            {
                CommandModel commandModel = command.Execute();
                model.Combine(commandModel);
            }
            foreach (SplitAnimationCommand command in _lstSplitAnimationCommand)
            {
                CommandModel commandModel = command.Execute();
                model.Combine(commandModel);
            }
            foreach (SplitTextCommand command in _lstSplitTextCommand)
            {
                CommandModel commandModel = command.Execute();
                model.Combine(commandModel);
            }
            return model;
        }

        /// <summary>
        /// Undo walks the children in the same order as Execute, media first, and merges their
        /// models the same way.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel model = new CommandModel();
            foreach (SplitMediaCommand command in _lstSplitMediaCommand)
            {
                CommandModel commandModel = command.UnExecute();
                model.Combine(commandModel);
            }
            foreach (SplitAudioCommand command in _lstSplitAudioCommand)
            {
                CommandModel commandModel = command.UnExecute();
                model.Combine(commandModel);
            }
            foreach (SplitAnimationCommand command in _lstSplitAnimationCommand)
            {
                CommandModel commandModel = command.UnExecute();
                model.Combine(commandModel);
            }
            foreach (SplitTextCommand command in _lstSplitTextCommand)
            {
                CommandModel commandModel = command.UnExecute();
                model.Combine(commandModel);
            }
            return model;
        }

        private void InitCommand()
        {
            // The split behaviour is recorded once per batch, while the user-operation log below
            // gets one entry per clip.
            _gAService?.RecordBehavior(new MaterialSplitModel());
            _lstSplitMediaCommand = new List<SplitMediaCommand>();
            if (_lstMedia.Count > 0)
            {
                foreach (AddClipContent content in _lstMedia)
                {
                    _userOperate?.GeneralOperate("split", "Video Split:" + content.RawModel.FileName, false);
                    // The media helper may return null. Such clips get no child command, so they
                    // take no part in execute, undo or selection.
                    var split = MedisOper.SplitMedia(content, _splitTime, _afterExecCmd);
                    if (split != null)
                        _lstSplitMediaCommand.Add(split);
                }
            }

            _lstSplitAudioCommand = new List<SplitAudioCommand>();
            if (_lstAudio.Count > 0)
            {
                foreach (AudioClipContent content in _lstAudio)
                {
                    _userOperate?.GeneralOperate("split", "Music Split:" + content.ClipData.RawModel.SourceFileAddress, false);
                    // The audio log entry reads the file path through
                    // ClipData.RawModel.SourceFileAddress, while the other clip types log
                    // RawModel.FileName.
                    _lstSplitAudioCommand.Add(AudioOper.AudioSplit(content, _splitTime, _afterExecCmd));
                }
            }

            _lstSplitAnimationCommand = new List<SplitAnimationCommand>();
            if (_lstAnimation.Count > 0)
            {
                foreach (AddClipContent content in _lstAnimation)
                {
                    _userOperate?.GeneralOperate("split", "Animation Split:" + content.RawModel.FileName, false);
                    _lstSplitAnimationCommand.Add(AnimationOper.AnimationSplit(content, _splitTime, _afterExecCmd));
                }
            }

            _lstSplitTextCommand = new List<SplitTextCommand>();
            if (_lstText.Count > 0)
            {
                foreach (AddClipContent content in _lstText)
                {
                    _userOperate?.GeneralOperate("split", "Text Split:" + content.RawModel.FileName, false);
                    _lstSplitTextCommand.Add(TextOper.TextSplit(content, _splitTime, _afterExecCmd));
                }
            }
        }

        /// <summary>
        /// Selects a clip from only one type, checked in the order media, audio, text, animation,
        /// and takes only the first command of that type. Text comes before animation here, unlike
        /// the other loops. Both types go into TextAnimationClips.
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            if (_lstSplitMediaCommand.Count > 0)
            {
                SplitMediaCommand command = _lstSplitMediaCommand[0];
                // A null Selection on the chosen command leaves the selection empty. The code does
                // not fall back to a lower-priority type.
                if (command.Selection != null)
                {
                    _selectionEneity.AddClips.Add(command.Selection);
                }
            }
            else if (_lstSplitAudioCommand.Count > 0)
            {
                SplitAudioCommand command = _lstSplitAudioCommand[0];
                if (command.Selection != null)
                {
                    _selectionEneity.AudioClips.Add(command.Selection);
                }
            }
            else if (_lstSplitTextCommand.Count > 0)
            {
                SplitTextCommand command = _lstSplitTextCommand[0];
                if (command.Selection != null)
                {
                    _selectionEneity.TextAnimationClips.Add(command.Selection);
                }
            }
            else if (_lstSplitAnimationCommand.Count > 0)
            {
                SplitAnimationCommand command = _lstSplitAnimationCommand[0];
                if (command.Selection != null)
                {
                    _selectionEneity.TextAnimationClips.Add(command.Selection);
                }
            }
            // Raised even when nothing was added, so the owner is then sent an empty selection.
            _afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

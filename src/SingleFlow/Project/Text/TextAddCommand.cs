/*
 * Adds a text clip from a material, creating a new track first when needed and clearing room on
 * the target track. Construction decides everything. InitTrackCommand picks the track, an
 * AddTextCommand is built, and FindTrimAndDeleteClipByAdd turns clips overlapped by the new range
 * into trim and delete commands. Execute runs the track add, the text add, then the overlap
 * commands. UnExecute undoes the text add before the track add, then undoes the overlap commands
 * in list order. SeekFrame is taken from the inner AddTextCommand after each run.
 */
using SelneTro.Bridge.Models;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bridge.SingleFlow.Project.Track;
using SelneTro.Bridge.SingleFlow.Project.Animation;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class TextAddCommand : BaseCommand
    {
        string _executeType = null;
        Action<ProjectOperEntity> _afterExecCmd;
        int _seekFrame = 0;
        AddTextCommand _addTextCommand;
        /// <summary>
        /// Overlap commands in the order FindTrimAndDeleteClipByAdd listed them: trims, then one
        /// grouped text delete, then one animation delete per subtitle clip.
        /// </summary>
        List<BaseCommand> _lstCommand;
        /// <summary>
        /// Null unless a new track is needed; every use is null-checked.
        /// </summary>
        TrackAddCommand _addTrackCommand;
        int _startTime = 0;
        int _trackLevel;
        MaterialModel _stMaterial = null;
        int _duration;
        string _trackId;
        bool _isTitleCerdits;

        public int SeekFrame { get => _seekFrame; }

        /// <summary>
        /// Always backed by the inner add command, which InitCommand creates in every case.
        /// </summary>
        public AddClipContent Selection { get => _addTextCommand.Selection; }

        public TextAddCommand(MaterialModel stMaterial, int startTime, int duration, int trackLevel, Action<ProjectOperEntity> afterExecCmd, bool isTitleCerdits = false)
        {
            _stMaterial = stMaterial;
            _startTime = startTime;
            _duration = duration;
            _trackLevel = trackLevel;
            this._afterExecCmd = afterExecCmd;
            _isTitleCerdits = isTitleCerdits;
            this.InitCommand();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The track and text follow-ups run in the order their commands were executed or
            // undone.
            if (_executeType == "Execute")
            {
                _addTrackCommand?.AfterExecuteCmd();
                _addTextCommand?.AfterExecuteCmd();
            }
            else
            {
                _addTextCommand?.AfterExecuteCmd();
                _addTrackCommand?.AfterExecuteCmd();
            }
            // Overlap follow-ups always run after the track and text ones, whichever direction
            // just ran.
            foreach (var command in _lstCommand)
            {
                command.AfterExecuteCmd();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            _addTrackCommand?.AfterCPPCmd(msg);
            _addTextCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();

            if (_addTrackCommand != null)
            {
                CommandModel model1 = _addTrackCommand.Execute();
                stCmd.Combine(model1);
            }

            if (_addTextCommand != null)
            {
                CommandModel model1 = _addTextCommand.Execute();
                stCmd.Combine(model1);
                // The seek frame is copied after the inner command runs, so it reflects that run.
                _seekFrame = _addTextCommand.SeekFrame;
            }

            foreach (var command in _lstCommand)
            {
                CommandModel model1 = command.Execute();
                stCmd.Combine(model1);
            }
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();

            // Undo removes the text clip before its track, the reverse of Execute.
            if (_addTextCommand != null)
            {
                CommandModel model1 = _addTextCommand.UnExecute();
                stCmd.Combine(model1);
                _seekFrame = _addTextCommand.SeekFrame;
            }

            if (_addTrackCommand != null)
            {
                CommandModel model1 = _addTrackCommand.UnExecute();
                stCmd.Combine(model1);
            }

            // The overlap commands are undone in the same order they were executed, not reversed.
            foreach (var command in _lstCommand)
            {
                CommandModel model1 = command.UnExecute();
                stCmd.Combine(model1);
            }
            return stCmd;
        }

        private void InitCommand()
        {
            _lstCommand = new List<BaseCommand>();
            this.InitTrackCommand();
            // The track must be chosen before this, since _trackLevel may change in
            // InitTrackCommand.
            _addTextCommand = new AddTextCommand(_stMaterial, _startTime, _duration, _trackLevel, _afterExecCmd);
            // The overlap search uses _trackId, which InitTrackCommand sets.
            this.FindTrimAndDeleteClipByAdd();
        }

        private void InitTrackCommand()
        {
            using (TrackLogic logic = new TrackLogic())
            {
                int trackCount = logic.GetTrackCount();
                // With no tracks at all, the requested level is ignored and a new track is forced.
                if(trackCount == 0)
                {
                    _trackLevel = -1;
                }
                if(_trackLevel == -1)
                {
                    AddNewTrack(trackCount);
                }
            }
            // The ID is built from the level, e.g. level 3 gives "Track3". With no existing tracks
            // the level becomes 1, giving "Track1".
            _trackId = String.Format("Track{0}", _trackLevel);
        }

        private void AddNewTrack(int trackCount)
        {
            // The new track's level is one past the current count, e.g. 2 existing tracks give
            // level 3.
            _trackLevel = trackCount + 1;
            _addTrackCommand = new TrackAddCommand(_afterExecCmd);
        }

        private void FindTrimAndDeleteClipByAdd()
        {
            if (_trackLevel == -1)
                return;

            int startTime = _startTime;
            // A material with a non-empty TextType is searched as a text attribute.
            bool isTextAttribute = !string.IsNullOrEmpty(_stMaterial.TextType);
            List<TextAnimationEntity> lstResult = null;
            using (TrackLogic logic = new TrackLogic())
            {
                // Returns the clips on the target track that the new range [startTime, startTime +
                // _duration) overlaps, each tagged trim or delete.
                lstResult = logic.FindTrimAndDeleteClipByAdd(startTime, _duration, _trackId, isTextAttribute);
            }

            lstResult.FindAll(t => t.Action == TextAnimationAction.trim).ForEach(t =>
            {
                TextAnimationEntity entity = t as TextAnimationEntity;
                // Each trimmed clip gets the new begin and end times from the search result.
                _lstCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, _afterExecCmd));
            });

            // Text clips to delete are grouped into one command; animations (subtitle) get a
            // separate delete each.
            List<AddClipContent> lstTextDel = lstResult.Where(item => item.ClipContent.RawModel._Type == MaterialType.text && item.Action == TextAnimationAction.delete).Select(item => item.ClipContent).ToList();
            if (lstTextDel.Count > 0)
                _lstCommand.Add(new TextDeleteCommand(lstTextDel, _afterExecCmd));

            List<AddClipContent> lstSubtitleDel = lstResult.Where(item => item.ClipContent.RawModel._Type == MaterialType.subtitle && item.Action == TextAnimationAction.delete).Select(item => item.ClipContent).ToList();
            lstSubtitleDel.ForEach(t =>
            {
                AddClipContent clipContent = t as AddClipContent;
                _lstCommand.Add(new DeleteAnimationCommand(clipContent, _afterExecCmd));
            });
        }
    }
}

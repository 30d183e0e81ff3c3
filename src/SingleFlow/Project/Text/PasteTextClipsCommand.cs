/*
 * Pastes the first of the given text clips onto a text track at a given start frame, adding a new
 * track first when no existing track is free there. The constructor plans all the work:
 * GetTextTrackCommand picks the level and may queue one TrackAddCommand in _commands, then
 * InitCommand queues at most one AddTextCommand in _textCommands. Execute runs the track step
 * before the text step and UnExecute runs them the other way round, each merging the children's
 * CommandModels into one result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.Bridge.SingleFlow.Project.Track;


namespace SelneTro.Bridge.SingleFlow.Project.Text
{
	class PasteTextClipsCommand:BaseCommand
	{
		private readonly List<AddClipContent> _clips;
		private readonly Action<ProjectOperEntity> _afterExecCmd;
		private readonly List<BaseCommand> _commands;
		private List<AddTextCommand> _textCommands ;
		private readonly string _trackId;
		private readonly int _startTime;

		private AddClipContent _selectClipContent;
		public AddClipContent SelectClipContent => _selectClipContent;

		/// <summary>
		/// Returns the requested start frame as passed in, not the SeekFrame of the clip that
		/// AddTextCommand actually places.
		/// </summary>
		public int SeekFrame => _startTime;
        public PasteTextClipsCommand(List<AddClipContent> addClips, int startTime, 
            Action<ProjectOperEntity> afterExecCmd, string trackId = "")
        {
	        _trackId = trackId;
            _clips = addClips;
            _afterExecCmd = afterExecCmd;
            _commands = new List<BaseCommand>();
	        _textCommands = new List<AddTextCommand>();
			_startTime = startTime;
			
			InitCommand();
        }
		public override void AfterCPPCmd(string msg)
		{
			foreach (var cmd in _commands)
			{
				cmd.AfterCPPCmd(msg);
			}

			foreach (var cmd in _textCommands)
			{
				cmd.AfterCPPCmd(msg);
			}
		}
		public override void AfterExecuteCmd()
		{
			foreach (var cmd in _commands)
			{
				cmd.AfterExecuteCmd();
			}
			
			foreach (var cmd in _textCommands)
			{
				cmd.AfterExecuteCmd();
			}
		}

		public override CommandModel Execute()
		{
			CommandModel stCmd = new CommandModel();
			foreach (var cmd in _commands)
			{
				var cmdModel = cmd.Execute();
				if (cmdModel != null)
				{
					stCmd.Combine(cmdModel);
				}
			}

			foreach (var cmd in _textCommands)
			{
				var cmdModel = cmd.Execute();
				if (cmdModel != null)
				{
					stCmd.Combine(cmdModel);
				}
			}

			// After Execute, the first text command's Selection is the clip it added. When nothing
			// was queued (no free track, or the track limit was reached), this stays null.
			_selectClipContent = _textCommands.Count > 0 ? _textCommands.FirstOrDefault().Selection : null;
			return stCmd;
		}

        public override CommandModel UnExecute()
        {
	        CommandModel stCmd = new CommandModel();
			// The caption is taken out before the track it was added on.
			foreach (var cmd in _textCommands)
			{
				var cmdModel = cmd.UnExecute();
				if (cmdModel != null)
				{
					stCmd.Combine(cmdModel);
				}
			}
			foreach (var cmd in _commands)
			{
				var cmdModel = cmd.UnExecute();
				if (cmdModel != null)
				{
					stCmd.Combine(cmdModel);
				}
			}
			_selectClipContent = _textCommands.Count > 0 ? _textCommands.FirstOrDefault().Selection : null;
			return stCmd;
		}

        /// <summary>
        /// Precondition: _clips holds at least one entry, because the first clip's Duration is read
        /// unconditionally. Only that clip is pasted; the others only widen the search window in
        /// GetTextTrackCommand.
        /// </summary>
        public void InitCommand()
        {
	        AddClipContent selectClipContent = _clips.FirstOrDefault();

	        // This seed is non-blank, so GetTextTrackCommand starts its scan at this track's level
	        // and never falls back to the first clip's TrackID.
	        var trackId = "Track1";
	        int trackCount = 0;
	        if (!GetTextTrackCommand(_clips, ref trackId, ref trackCount))
	        {
		        return;
	        }
			
			int trackLevel = TrackUtil.GetLevel(trackId);
	        int beginTime = _startTime;
	        int duration = selectClipContent.Duration;
	        // trackCount is the count before any queued add. When it is 0, the space check is
	        // skipped because the track will be created empty. Otherwise TextAnimationCanAdd may
	        // shorten duration through its out parameter, and a false result leaves this command
	        // with no text step.
	        if (trackCount > 0 && !Unitity.TextAnimationCanAdd(beginTime, trackLevel, duration, out duration))
	        {
		        return;
	        }
	        AddTextCommand cmd = new AddTextCommand(selectClipContent, beginTime,
		        duration, trackLevel, _afterExecCmd);
	        _textCommands.Add(cmd);
        }

		/// <summary>
		/// Returns false only when every track from the start level up is occupied and no further
		/// track may be created; nothing is queued in that case.
		/// </summary>
		private bool GetTextTrackCommand(List<AddClipContent> addClips, ref string trackID, ref int trackCount)
		{
			var selectClipContent = addClips.FirstOrDefault();

			TrackLogic trackLogic = new TrackLogic();
			trackCount = trackLogic.GetTrackCount();
			if (trackCount <= 0)
			{
				//如果没有轨道，直接添加第一个即为新轨道
				trackID = TrackUtil.GetTextTrackID(1);
				_commands.Add(new TrackAddCommand(_afterExecCmd));
				return true;
			}
			if (string.IsNullOrWhiteSpace(trackID))
			{
				trackID = selectClipContent.TrackID;
			}

			bool bTrackIsFound = true;
			var trackLevel = TrackUtil.GetLevel(trackID);
			// The window uses the sum of all clip durations. For example, clips of 50 and 30
			// frames at start 100 are checked with a length of 80 from frame 100.
			int duration = addClips.Sum(c => c.Duration);
			
			// The first track with no text animations in the window wins. If the seed level
			// exceeds trackCount, the loop body never runs, and the seed ID is returned with true.
			for (int index = trackLevel; index <= trackCount; index++)
			{
				string id = TrackUtil.GetTextTrackID(index);
				if (!trackLogic.FindTextAnimations(_startTime,duration, id).Any())
				{
					//已找到可添加字幕动画片段的轨道
					trackLevel = index;
					trackID = id;
					break;
				}
				// Reaching the top track without a free slot queues a new track at level
				// trackCount + 1 (three busy tracks give level 4), provided Unitity.CanAddTrack
				// allows it.
				if (index == trackCount)
				{
					bTrackIsFound = Unitity.CanAddTrack();
					if (!bTrackIsFound)
					{
						break;//已达轨道数量上限，无法继续新建轨道
					}

					index = trackCount + 1;
					trackLevel = index;
					trackID = TrackUtil.GetTextTrackID(trackLevel);
					_commands.Add(new TrackAddCommand(_afterExecCmd));
					break;
				}
			}
			trackLogic.Dispose();
			
			return bTrackIsFound;
		}
	}
}

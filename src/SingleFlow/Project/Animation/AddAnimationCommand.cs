/*
 * Places one animation clip on a track through AnimationLogic and takes it off again for undo. The
 * first Execute of a command built from a material or a source clip creates a new clip and keeps
 * it in _clipContent. Any later Execute (redo), and the first Execute of a command built from an
 * existing clip, re-adds that stored clip instead of creating another. UnExecute deletes the
 * stored clip. AfterExecuteCmd reports an add or a delete, depending on the last call, to the
 * callback unless a batch update is running.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common;
using SelneTro.Communication;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using System;
using SelneTro.Models;
using SelneTro.Models.JsonModels;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    class AddAnimationCommand : BaseCommand
    {
        /// <summary>
        /// Material the new clip is built from when no source clip was given; otherwise it is the
        /// source clip's RawModel.
        /// </summary>
        private MaterialModel _stMaterial;

        private int _trackLevel;

        private int _startTime;
        private int _duration;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// The clip this command placed. It is null until the first Add (except for the constructor
        /// at 60), and Recovery and Delete both work on it.
        /// </summary>
        private AddClipContent _clipContent;
        /// <summary>
        /// Clip to copy from. When set, Add builds the new clip from it instead of from
        /// _stMaterial.
        /// </summary>
        private AddClipContent _sourceClipContent;
        /// <summary>
        /// Set to the placed clip after Execute and cleared after UnExecute, so callers can select
        /// or deselect it.
        /// </summary>
        public AddClipContent Selection;

        private int _seekFrame;
        public int SeekFrame => _seekFrame;

        public AddAnimationCommand(MaterialModel materialModel, int startTime, int duration, int trackLevel, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _duration = duration;
            _trackLevel = trackLevel;

            _afterExecCmd = afterExecCmd;
        }


        /// <summary>
        /// The track level comes from the source clip itself. The overload below replaces it with
        /// an explicit level.
        /// </summary>
        public AddAnimationCommand(AddClipContent clipContent, int startTime, int duration, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _sourceClipContent = clipContent;
            _stMaterial = _sourceClipContent.RawModel;
            _startTime = startTime;
            _duration = duration;


            _trackLevel = _sourceClipContent.GetTrackLevel();
            _afterExecCmd = afterExecCmd;

        }

        /// <summary>
        /// Runs the source-clip constructor first, then overwrites the track level it read from the
        /// clip.
        /// </summary>
        public AddAnimationCommand(AddClipContent clipContent, int startTime, int duration, int trackLevel, Action<ProjectOperEntity> afterExecCmd = null) : this(clipContent, startTime, duration, afterExecCmd)
        {
            _trackLevel = trackLevel;
        }

        /// <summary>
        /// Sets _clipContent directly, so Execute takes the Recovery path and re-adds this existing
        /// clip rather than creating a new one. Start and duration come from the clip.
        /// </summary>
        public AddAnimationCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _stMaterial = _clipContent.RawModel;
            _startTime = clipContent.BeginTime;
            _duration = clipContent.Duration;

            _trackLevel = _clipContent.GetTrackLevel();
            _afterExecCmd = afterExecCmd;
        }

        private ProjectOperEntity _projectOper;
        public ProjectOperEntity ProjectOper => _projectOper;

        #region Execute
        public override void AfterExecuteCmd()
        {
            // Defaults to AnimationAdd. ClipContent is the clip this command placed.
            _projectOper = new ProjectOperEntity { Status = ProjectOperStatus.AnimationAdd, ClipContent = this._clipContent };
            if (_executeType == "UnExecute")
            {
                _projectOper.Status = ProjectOperStatus.AnimationDelete;
            }
            // During a batch update the callback is skipped, so the enclosing batch can report
            // once.
            if (IsBatchUpdate == false)
            {
                if (_afterExecCmd != null)
                {
                    _afterExecCmd(_projectOper);
                }
            }
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCmd = new CommandModel();

            // Do add From Ui.
            if (_clipContent == null)
            { Add(stCmd); }
            else
            { Recovery(stCmd); }   // recovery because of this command contains source;

            // Read after Add or Recovery has run, so the seek frame is the begin time of the clip
            // as it was actually placed.
            _seekFrame = this._clipContent.BeginTime;
            Selection = _clipContent;

            return stCmd;
        }

        #endregion

        #region UnExecute
        /// <summary>
        /// Undo removes the placed clip and clears the selection. AfterExecuteCmd then reports
        /// AnimationDelete.
        /// </summary>
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            // 执行删除操作
            Delete(stCmd);
            Selection = null;
            return stCmd;
        }
        #endregion


        /// <summary>
        /// Both branches call AddClipByMaterial. Item1 is the new clip, kept so redo and undo act
        /// on the same clip, and Item2 holds the commands to merge.
        /// </summary>
        private void Add(CommandModel stCmd)
        {
            using (AnimationLogic logic = new AnimationLogic())
            {
                if (_sourceClipContent == null)
                {
                    var stTuple = logic.AddClipByMaterial(_stMaterial, _startTime, _duration, _trackLevel);
                    _clipContent = stTuple.Item1;
                    stCmd.Combine(stTuple.Item2);
                }
                else
                {
                    var stTuple = logic.AddClipByMaterial(_sourceClipContent, _startTime, _duration, _trackLevel);
                    _clipContent = stTuple.Item1;
                    stCmd.Combine(stTuple.Item2);
                }
            }
        }

        private void Recovery(CommandModel stCmd)
        {
            using (AnimationLogic logic = new AnimationLogic())
            {
                // Re-adds the stored clip as is, so its position and timing match the first
                // Execute.
                CommandModel stAddCmd = logic.AddClip(_clipContent);
                stCmd.Combine(stAddCmd);
            }
        }

        private void Delete(CommandModel stCmd)
        {
            using (AnimationLogic logic = new AnimationLogic())
            {
                CommandModel stDelCmd = logic.DeleteClip(_clipContent);
                stCmd.Combine(stDelCmd);
            }
        }
    }
}

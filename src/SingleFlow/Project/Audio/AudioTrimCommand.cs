/*
 * Trims the left and/or right edge of one audio clip as a single undoable step. The constructor
 * logs the operation and builds almost everything up front: the main trim, trims or deletions of
 * neighbouring audio clips found for the changed edges, and, when the right edge shrinks, updates
 * or deletions of texts and animations. The placeholder media command is fetched once on the first
 * Execute. Execute and UnExecute run these cached sub-commands and merge their CommandModel
 * results, and AfterExecuteCmd reports the seek position, the trimmed clip and the selection
 * through the callback.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using SelneTro.GAService.Models;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    /// <summary>
    /// 音乐裁切命令
    /// </summary>
    internal class AudioTrimCommand : BaseCommand
    {
        #region 变量

        /// <summary>
        /// The clip being trimmed; its begin or end time becomes the seek time after execution.
        /// </summary>
        private AudioClipContent _audioClipContent;

        /// <summary>
        /// Edge changes passed to the main trim and to the neighbour and text searches; the sign of
        /// the right change also decides whether texts and animations are searched at all.
        /// </summary>
        private int _leftChanged;
        private int _rightChanged;

        /// <summary>
        /// Passed only to the main trim; every neighbour trim built below receives false.
        /// </summary>
        private bool _isSplit;


        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Records whether the last run was Execute or UnExecute.
        /// </summary>
        private string _executeType;
        private TrimAudioAndEffectCommand _trimAudioAndEffectCommand;

        /// <summary>
        /// Built once in the constructor from the requested edge changes and replayed on each
        /// Execute and UnExecute.
        /// </summary>
        List<BaseCommand> _TrimAndDeleteCommand;
        List<BaseCommand> _TextAnimationCommandList;

        private BaseCommand _placeholderMediaCommand;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Guards the one-time placeholder lookup on the first Execute.
        /// </summary>
        private bool _onitPlaceholderMedia;

        #endregion

        #region 方法

        /// <summary>
        /// All sub-commands except the placeholder step are built here, so their searches see the
        /// track before the trim is applied.
        /// </summary>
        public AudioTrimCommand(AudioClipContent audioClipContent, int leftChanged, int rightChanged, bool isSplit, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;

            _isSplit = isSplit;
            _afterExecCmd = afterExecCmd;

            this.InitCommand();

            _selectionEneity = new SelectionEneity();
        }
        /// <summary>
        /// The seek time starts at the clip's begin time and switches to its end time whenever the
        /// right edge changed. Example: left -20 with right 0 seeks to BeginTime, while right -50
        /// seeks to EndTime even if the left edge changed as well.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();

            _placeholderMediaCommand?.AfterExecuteCmd();

            this._seekTime = this._audioClipContent.ClipData.BeginTime;
            if (this._rightChanged != 0)
            {
                this._seekTime = this._audioClipContent.ClipData.EndTime;
            }

            if (_executeType == "Execute")
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            else
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            foreach (var cmd in _TrimAndDeleteCommand)
            {
                cmd.AfterExecuteCmd();
            }
            foreach (var cmd in _TextAnimationCommandList)
            {
                cmd.AfterExecuteCmd();
            }
            // The placeholder flag goes into Tag and selects UpdateTotalSeekFrame instead of
            // UpdateSeekFrame.
            var isPlaceholderMedia = _placeholderMediaCommand != null;
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAudioTrim,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = isPlaceholderMedia
            });
            if (isPlaceholderMedia == true)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateTotalSeekFrame, SeekTime = _seekTime });
            }
            else
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.UpdateSeekFrame, SeekTime = _seekTime });
            }

            this.SetSelection();
        }
        /// <summary>
        /// Only the placeholder and the main trim commands receive the native-side message; the
        /// neighbour and text commands do not.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _placeholderMediaCommand?.AfterCPPCmd(msg);
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
        }
        /// <summary>
        /// Neighbour trims and deletions run before the main trim, then the placeholder step, then
        /// texts and animations, each result merged into one CommandModel.
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            var calculateContent = new CommandModel();

            foreach (var cmd in _TrimAndDeleteCommand)
            {
                var calculateContent2 = cmd.Execute();
                calculateContent.Combine(calculateContent2);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var calculateContent2 = _trimAudioAndEffectCommand.Execute();
                calculateContent.Combine(calculateContent2);
            }

            //执行过占位符素材Command，需要传入再重做CPP，否则会造成seek后_aTrack自动移除了音频里的切点，
            //导致音频内容丢失重新出现的算法BUG，预览seek到该位置时，会丢失音频,暂时绕开CPPKERNEL算法BUG
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                var calculateContent2 = _placeholderMediaCommand.Execute();
                calculateContent.Combine(calculateContent2);
            }
            foreach (var cmd in _TextAnimationCommandList)
            {
                var calculateContent2 = cmd.Execute();
                calculateContent.Combine(calculateContent2);
            }

            return calculateContent;
        }
        /// <summary>
        /// Undo restores the placeholder first, then the main clip, then neighbours, then texts and
        /// animations.
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            var calculateContent = new CommandModel();

            if (_placeholderMediaCommand != null)
            {
                var calculateContent2 = _placeholderMediaCommand.UnExecute();
                calculateContent.Combine(calculateContent2);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var calculateContent2 = _trimAudioAndEffectCommand.UnExecute();
                calculateContent.Combine(calculateContent2);
            }

            foreach (var cmd in _TrimAndDeleteCommand)
            {
                var calculateContent2 = cmd.UnExecute();
                calculateContent.Combine(calculateContent2);
            }
            foreach (var cmd in _TextAnimationCommandList)
            {
                var calculateContent2 = cmd.UnExecute();
                calculateContent.Combine(calculateContent2);
            }

            return calculateContent;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// The operation is recorded before any sub-command is built; the main trim is then
        /// created, followed by the neighbour and text searches that depend on the same edge
        /// changes.
        /// </summary>
        private void InitCommand()
        {
            this.RecodeOperate(this._audioClipContent.ClipData?.RawModel);

            //主线音乐裁剪 
            this._trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(this._audioClipContent, this._leftChanged, this._rightChanged, this._isSplit, this._afterExecCmd);
            this.InitAudioTrimDeleteCommand();
            this.InitTextAnimationCommand();

        }

        /// <summary>
        /// Logs a trim user operation with the clip's file name and records an analytics event;
        /// either service may be null, in which case that call is skipped.
        /// </summary>
        private void RecodeOperate(MaterialModel material)
        {
            this._userOperate?.GeneralOperate("trim", $"Music Trim:" + material?.FileName, false);
            this._gAService?.RecordBehavior(new MaterialTrimModel());
        }

        /// <summary>
        /// Each trim-affected audio clip becomes one command: TrimLeft or TrimRight with a non-zero
        /// Change trims only that edge, Delete gives a DeleteAudioCommand, and anything else is
        /// ignored. Example: TrimLeft with Change 15 gives a trim with left 15 and right 0.
        /// </summary>
        private void InitAudioTrimDeleteCommand()
        {
            _TrimAndDeleteCommand = new List<BaseCommand>();

            List<SelneTro.ProjectService.TrackOper.Logic.Audio.AudioOperEntity> audioOperEntities = new List<ProjectService.TrackOper.Logic.Audio.AudioOperEntity>();
            //根据移动素材动态计算裁剪的素材 
            using (var _audioLogic = new SelneTro.ProjectService.TrackOper.Logic.Audio.AudioLogic())
            {

                audioOperEntities = _audioLogic.FindTrimDeleteClipByTrim(this._audioClipContent, this._leftChanged, this._rightChanged);
            }

            audioOperEntities.ForEach(item =>
            {
                var entity = item;
                //left right
                if (entity.Action == SelneTro.ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimLeft ||
                entity.Action == SelneTro.ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimRight)
                {
                    int leftChanged = 0;
                    int rightChanged = 0;
                    if (entity.Action == ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimLeft)
                    {
                        leftChanged = item.Change;
                    }

                    if (entity.Action == ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimRight)
                    {
                        rightChanged = item.Change;
                    }

                    //设置 left和right
                    if (leftChanged != 0 || rightChanged != 0)
                    {
                        this._TrimAndDeleteCommand.Add(new TrimAudioAndEffectCommand(entity.ClipContent, leftChanged, rightChanged, false, this._afterExecCmd));

                    }

                }
                //是删除，加入删除列表
                else if (item.Action == SelneTro.ProjectService.TrackOper.Logic.Audio.AudioOperAction.Delete)
                {
                    this._TrimAndDeleteCommand.Add(new DeleteAudioCommand(entity.ClipContent, this._afterExecCmd));
                }

            });
        }

        /// <summary>
        /// The list is created before the early returns, so it is empty rather than null whenever
        /// no search runs and the loops in Execute, UnExecute and AfterExecuteCmd stay valid.
        /// </summary>
        private void InitTextAnimationCommand()
        {
            //左边裁剪量会让 文本和动画裁剪量
            //左边-100  influence：100

            //右边-100  influence：-100

            _TextAnimationCommandList = new List<BaseCommand>();
            // Example: left 20 and right -30 give an influence of -50 and a search; left 0 and
            // right 0 give 0 and return at once.
            int influence = this._rightChanged - this._leftChanged;
            if (influence == 0) { return; }

            // Only a shrinking right edge continues, so left -100 with right 0 gives influence 100
            // yet returns here; a left-only trim never moves texts or animations.
            if (this._rightChanged >= 0) { return; }
            List<TextAnimationEntity> lstAnimation = new List<TextAnimationEntity>();
            //根据移动素材动态计算裁剪的素材 
            using (var _trackLogic = new TrackLogic())
            {
                lstAnimation = _trackLogic.FindTextAnimationByTrimAudio(this._audioClipContent, influence);
            }

            // Update sets the new begin and end time, and Delete removes the item as text or
            // animation by raw type; all are flagged IsBatchUpdate, and a Delete on any other type
            // adds nothing.
            lstAnimation.ForEach(t =>
            {
                var entity = t;
                if (entity.Action == ProjectService.TrackOper.Logic.Track.TextAnimationAction.Update)
                {
                    this._TextAnimationCommandList.Add(new UpdateTextAnimationBeginEndTimeCommand(entity.ClipContent, entity.BeginTime, entity.EndTime, this._afterExecCmd) { IsBatchUpdate = true });
                }
                else
                {
                    if (entity.ClipContent.RawModel._Type == MaterialType.Text && entity.Action == ProjectService.TrackOper.Logic.Track.TextAnimationAction.Delete)
                    {
                        this._TextAnimationCommandList.Add(new DeleteTextCommand(entity.ClipContent, this._afterExecCmd) { IsBatchUpdate = true });
                    }
                    else if (entity.ClipContent.RawModel._Type == MaterialType.Animation && entity.Action == ProjectService.TrackOper.Logic.Track.TextAnimationAction.Delete)
                    {
                        this._TextAnimationCommandList.Add(new DeleteAnimationCommand(entity.ClipContent, this._afterExecCmd) { IsBatchUpdate = true });
                    }

                }

            });
        }
        //执行过占位符素材Command，需要传入再重做CPP，否则会造成seek后_aTrack自动移除了音频里的切点，
        //导致音频内容丢失重新出现的算法BUG，预览seek到该位置时，会丢失音频,暂时绕开CPPKERNEL算法BUG
        private void InitPlaceholderMedia()
        {
            if (_onitPlaceholderMedia == true) { return; }
            _onitPlaceholderMedia = true;

            // A null result leaves this command without a placeholder step for every later run.
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }
        /// <summary>
        /// Clears the selection, adds only the trimmed clip, and publishes it through the callback.
        /// </summary>
        private void SetSelection()
        {
            this._selectionEneity.Clear();
            this._selectionEneity.AudioClips.Add(this._audioClipContent);
            this._afterExecCmd?.Invoke(new ProjectOperEntity() { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
        #endregion
    }
}

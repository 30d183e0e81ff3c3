/*
 * Changes the playback speed of one audio clip as a single undoable step. It bundles a speed
 * sub-command with follow-up commands for neighbouring audio clips, for texts and animations tied
 * to the clip, and for placeholder media. The speed and text/animation commands are built in the
 * constructor. The neighbour trim/delete list and the placeholder command are both created on the
 * first Execute, after the speed sub-command has run. Execute and UnExecute replay these cached
 * sub-commands and merge their CommandModel results, and AfterExecuteCmd fans out to them before
 * reporting seek position, total length and selection through the callback.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    /// <summary>
    /// 音频加速命令
    /// </summary>
    internal class AudioSpeedCommand : BaseCommand
    {
        #region 变量

        /// <summary>
        /// The clip whose speed changes; after execution it is also the clip whose data gives the
        /// seek time and the clip that gets reselected.
        /// </summary>
        private AudioClipContent _audioClipContent;

        /// <summary>
        /// New speed and the speed before the change; the -1 defaults are always replaced by the
        /// constructor.
        /// </summary>
        private double _speed = -1;
        private double _srcSpeed = -1;

        /// <summary>
        /// Receives every status notification and is handed to each sub-command; in this class it
        /// is invoked with ?., so a null callback only silences these notifications.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        /// <summary>
        /// Audio速度时间
        /// </summary>
        private int _speedLength;
        /// <summary>
        /// Length before the change, passed together with _speedLength so the speed sub-command
        /// holds both the new and the original state.
        /// </summary>
        private int _srcSpeedLength ;
        /// <summary>
        /// 是否反转
        /// </summary>
        private bool _reverse=false;
        /// <summary>
        /// Read from the clip resource in the constructor, so it captures the reverse state before
        /// this command changes anything.
        /// </summary>
        private bool _srcReverse = false;
        /// <summary>
        /// 速度段反转后的实际速度值 
        /// </summary>
        private double _realSpeedValue;
        private double _srcRealSpeedValue ; 
        private string _executeType;


        /// <summary>
        /// Fetched once on the first Execute; whether it is null decides the Tag value and which
        /// seek status is sent after execution.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;

        private SpeedAudioCommand _speedAudioCommand;

        /// <summary>
        /// Null until the first Execute builds it; AfterExecuteCmd, AfterCPPCmd and UnExecute all
        /// iterate it, so Execute must have run before any of them.
        /// </summary>
        List<BaseCommand> _lstTrimAndDeleteCommand;

        /// <summary>
        /// Built in the constructor from the clip as it is then and the new speed and length.
        /// </summary>
        List<BaseCommand> _TextAnimationCommandList;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// Set on the first Execute so the placeholder lookup happens only once, even when that
        /// lookup returned null.
        /// </summary>
        private bool _onitPlaceholderMedia;

        #endregion

        #region 方法

        /// <summary>
        /// Stores the new and the original speed state, then builds the speed and text/animation
        /// sub-commands right away, so their searches see the track before any change is applied.
        /// </summary>
        public AudioSpeedCommand(AudioClipContent audioClipContent, double speed, double srcSpeed, double srcRealSpeedValue, int srcSpeedLength, int speedLength, double realSpeedValue, bool reverse, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _speed = speed;
            _srcSpeed = srcSpeed;
            _srcRealSpeedValue = srcRealSpeedValue;
            this._srcSpeedLength = srcSpeedLength;
            this._speedLength = speedLength;
            this._realSpeedValue = realSpeedValue;

            this._reverse = reverse;
            this._srcReverse = ClipHelper.GetIsReverse(this._audioClipContent.ClipData.Resource);
            _afterExecCmd = afterExecCmd;

            this.InitCommand();
            _selectionEneity = new SelectionEneity();
        }
        /// <summary>
        /// Order matters here: refresh the project, let every sub-command finish its after-step,
        /// then read the seek time and total length, notify the host, and set the selection last.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            this.RefreshProject();

            _speedAudioCommand?.AfterExecuteCmd();
            foreach (var cmd in _lstTrimAndDeleteCommand)
            {
                cmd.AfterExecuteCmd();
            }
            foreach (var cmd in _TextAnimationCommandList)
            {
                cmd.AfterExecuteCmd();
            }

            // The seek time is computed from the clip data only after the sub-commands'
            // after-steps, and the same value is sent in both notifications below.
            _seekTime = Unitity.CalcBeginSeekTime(_audioClipContent.ClipData);
            var totalTime = GetTotalTime();
            var isPlaceholderMedia = _placeholderMediaCommand != null;
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAudioSpeed,
                AudioClipContent = _audioClipContent,
                SeekTime = _seekTime,
                Tag = isPlaceholderMedia,
                TotalTime = totalTime
            });

            // A run with a placeholder step sends UpdateTotalSeekFrame, any other run sends
            // UpdateSeekFrame, both with the same seek time.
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
        /// Opens a short-lived TrackLogic just to read the maximum track time and disposes it
        /// before returning.
        /// </summary>
        private int GetTotalTime()
        {
            using (var trackLogic = new TrackLogic())
            {
                return trackLogic.GetMaxTime();
            }
        }
        /// <summary>
        /// Forwards the native-side message only to the speed command and the neighbour trim/delete
        /// commands; the text, animation and placeholder commands do not receive it.
        /// </summary>
        public override void AfterCPPCmd(string msg)
        {
            _speedAudioCommand?.AfterCPPCmd(msg);

            foreach (var cmd in _lstTrimAndDeleteCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }
        /// <summary>
        /// Runs sub-commands in the order speed, neighbour trims and deletes, texts and animations,
        /// then placeholder media, merging each result into one CommandModel.
        /// </summary>
        public override CommandModel Execute()
        {
            this._executeType = "Execute";
            var calculateContent = new CommandModel();



            if (_speedAudioCommand != null)
            {
                var calculateContent2 = _speedAudioCommand.Execute();
                calculateContent.Combine(calculateContent2);
            }


            // Built here rather than in the constructor, so the overlap search runs after the
            // speed sub-command has executed; on redo the null guard keeps the list from the first
            // run.
            InitAudioTrimDeleteCommand();
            foreach (var cmd in _lstTrimAndDeleteCommand)
            {
                var calculateContent2 = cmd.Execute();
                calculateContent.Combine(calculateContent2);
            }

            foreach (var cmd in _TextAnimationCommandList)
            {
                var calculateContent2 = cmd.Execute();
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

            return calculateContent;
        }
        /// <summary>
        /// Undo order is speed, neighbours, placeholder, then texts and animations, which is not
        /// the reverse of Execute; it reuses the neighbour list created by the first Execute.
        /// </summary>
        public override CommandModel UnExecute()
        {
            this._executeType = "UnExecute";
            var calculateContent = new CommandModel();



            if (_speedAudioCommand != null)
            {
                var calculateContent2 = _speedAudioCommand.UnExecute();
                calculateContent.Combine(calculateContent2);
            }

            foreach (var cmd in _lstTrimAndDeleteCommand)
            {
                var calculateContent2 = cmd.UnExecute();
                calculateContent.Combine(calculateContent2);
            }
            if (_placeholderMediaCommand != null)
            {
                var calculateContent2 = _placeholderMediaCommand.UnExecute();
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


        //主线音频 video音频，音效，语音编辑 都是这个控制
        private void InitCommand()
        {
            //速度变速以后计算总长度
            _speedAudioCommand = new SpeedAudioCommand(this._audioClipContent, this._speed, this._speedLength,
                 this._srcSpeed, this._srcSpeedLength,
                this._reverse, this._srcReverse, this._realSpeedValue, this._srcRealSpeedValue,
                this._afterExecCmd);
            // Text and animation adjustments are computed at construction from the new speed and
            // speed length.
            this.InitTextAnimationCommand();
        }

        /// <summary>
        /// Each move-affected audio clip becomes one command: Delete gives a DeleteAudioCommand,
        /// and TrimLeft or TrimRight gives a trim of that edge only by Change. Example: a TrimRight
        /// item with Change -30 becomes a trim with left 0 and right -30; a Change of 0 or any
        /// other action adds nothing.
        /// </summary>
        private void InitAudioTrimDeleteCommand()
        {
            if (_lstTrimAndDeleteCommand != null) { return; }
            this._lstTrimAndDeleteCommand = new List<BaseCommand>();

            List<AudioOperEntity> audioOperEntities = new List<AudioOperEntity>();
            //根据移动素材动态计算裁剪的素材 
            using (var _audioLogic = new SelneTro.ProjectService.TrackOper.Logic.Audio.AudioLogic())
            {
                var lstAudios = _audioLogic.GetAllAudios();
                audioOperEntities = _audioLogic.FindTrimDeleteClipByMove(this._audioClipContent, lstAudios);
            }

            audioOperEntities.ForEach(item =>
            {
                var entity = item;
                //是删除，加入删除列表
                if (item.Action == SelneTro.ProjectService.TrackOper.Logic.Audio.AudioOperAction.Delete)
                {
                    this._lstTrimAndDeleteCommand.Add(new DeleteAudioCommand(entity.ClipContent, this._afterExecCmd));
                }
                else
                {
                    //设置 left和right
                    int leftChanged = 0;
                    int rightChanged = 0;
                    if (entity.Action == ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimLeft)
                    {
                        leftChanged = item.Change;
                    }
                    else if (entity.Action == ProjectService.TrackOper.Logic.Audio.AudioOperAction.TrimRight)
                    {
                        rightChanged = item.Change;
                    }

                    if (leftChanged != 0 || rightChanged != 0)
                    {
                        this._lstTrimAndDeleteCommand.Add(new TrimAudioAndEffectCommand(entity.ClipContent, leftChanged, rightChanged, false, this._afterExecCmd));
                    }
                }
            });
        }


        /// <summary>
        /// Each found item becomes a command flagged IsBatchUpdate: Update sets its new begin and
        /// end time, and Delete removes it as text or animation according to its raw material type.
        /// A Delete on any other type adds nothing, and the lookup result is iterated directly, so
        /// it must not be null.
        /// </summary>
        private void InitTextAnimationCommand()
        {
            _TextAnimationCommandList = new List<BaseCommand>();
            List<TextAnimationEntity> lstAnimation = null;
            //根据移动素材动态计算裁剪的素材 
            using (var _trackLogic = new TrackLogic())
            {
                lstAnimation = _trackLogic.FindTextAnimationByAudioSpeed(this._audioClipContent, this._speed,
                this._speedLength);
            }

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
        /// Replaces the whole selection with just this clip and publishes it through the callback.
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

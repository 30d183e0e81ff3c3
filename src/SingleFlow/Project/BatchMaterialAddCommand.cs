/*
 * Bundles one drop of several kinds of material onto a project timeline into a single undoable
 * command built from child commands. The constructor reads a BatchMaterialAddEntity and, through
 * the Init methods, creates one child for each material kind that is present and valid: media,
 * filter, camera motion, animation, text, transition, a list of audio adds and visual effect. It
 * logs usage for each, and also adds commands that retime or delete existing texts and animations
 * touched by the new media or audio. Execute and UnExecute run the children in fixed orders and
 * merge their CommandModel results, and the placeholder-media child is created lazily on the first
 * Execute. AfterCPPCmd forwards the engine reply to the children, and AfterExecuteCmd collects
 * their seek frames and selections and sends three notifications through the shared callback.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.Audio;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Bridge.SingleFlow.Project.Media.Effects;
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project
{
    /// <summary>
    /// Composite command; every child is created with the same _afterExecCmd callback, so all their
    /// UI notifications reach the same listener.
    /// </summary>
    internal class BatchMaterialAddCommand : BaseCommand
    {
        /// <summary>
        /// Children are built in InitCommand; any child that stays null is skipped by every method
        /// below.
        /// </summary>
        private BatchMedisAddCommand _medisAddCommand;
        private MedisFilterAddCommand _effectAddCommand;
        private MedisMotionAddCommand _motionAddCommand;
        private AnimationAddCommand _animationAddCommand;
        private TextAddCommand _textAddCommand;
        private TransitionAddCommand _transitionAddCommand;
        /// <summary>
        /// One child per accepted music material, in timeline order. It is created empty in
        /// InitCommand, so the loops elsewhere run without null checks.
        /// </summary>
        private List<AudioAddCommand> _lstAudioAddCommand;
        /// <summary>
        /// Filled by InitUpdateTextAnimationCommandByAudioAdd with update-time or delete commands
        /// for existing text and animation clips affected by the new media or audio; never null
        /// after construction.
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommands;
        /// <summary>
        /// Stays null until the first Execute calls InitPlaceholderMedia, and may still be null
        /// afterwards if PlaceholderMediaOper returns nothing. UnExecute picks its undo position by
        /// its concrete type.
        /// </summary>
        private BaseCommand _placeholderMediaCommand;


        /// <summary>
        /// Frame the UI seeks to after the batch; set in AfterExecuteCmd from the children.
        /// </summary>
        private int _seekFrame;
        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Set by any Init method whose child command was created; if it is still false after
        /// InitCommand, the constructor throws.
        /// </summary>
        private bool _hasCommand;
        private SelectionEneity _selectionEneity;
        private BatchMaterialAddEntity _materialAddEntity;
        /// <summary>
        /// True when the batch can change the project length (media, transition, audio or
        /// placeholder). It decides whether GetTotalTime is queried and which timeline refresh is
        /// requested.
        /// </summary>
        private bool _updateTotalTime;
        /// <summary>
        /// Random hex id written into every log line of this instance, so the begin and end entries
        /// of one batch can be matched.
        /// </summary>
        private string _uid;
        private EffectAddCommand _visualEffectAddCommand;
        /// <summary>
        /// Guards InitPlaceholderMedia so the placeholder command is built once, on the first
        /// Execute, and reused by later redo calls.
        /// </summary>
        private bool _initPlaceholderMedia;
        /// <summary>
        /// First and last frame covered by added audio; both stay null when the entity has no
        /// audio. They are passed to TrackLogic to find the texts and animations to adjust.
        /// Example: start 100 and two full 300-frame clips give 100 and 699.
        /// </summary>
        private int? audioBeginTime;
        private int? audioEndTime;

        public int SeekFrame => _seekFrame;

        /// <summary>
        /// Builds all children at once, so usage logging happens at construction even if the
        /// command is never executed. Throws when no child was created, so callers must handle an
        /// exception instead of receiving an empty command.
        /// </summary>
        public BatchMaterialAddCommand(BatchMaterialAddEntity materialAddEntity, Action<ProjectOperEntity> afterExecCmd)
        {
            _uid = Guid.NewGuid().ToString("N");
            _logger.Log(LogFactory.LogType.Info, $"BatchMaterialAddCommand init uid:{_uid}");
            _materialAddEntity = materialAddEntity;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            if (!_hasCommand)
            {
                throw new ArgumentNullException("add material fail");
            }
            // Created only after the check; SetSelection clears and refills it on every
            // AfterExecuteCmd.
            _selectionEneity = new SelectionEneity();
        }

        /// <summary>
        /// Runs after Execute has taken effect. It refreshes the project, lets each child finish,
        /// then works out the seek frame, total time and selection for the UI.
        /// </summary>
        public override void AfterExecuteCmd()
        {
            _logger.Log(LogFactory.LogType.Info, $"BatchMaterialAddCommand begin AfterExecuteCmd uid:{_uid}");
            RefreshProject();
            // Children finish in an order that differs from Execute: media, placeholder, audio and
            // text-animation updates, then the remaining kinds.
            _medisAddCommand?.AfterExecuteCmd();
            _placeholderMediaCommand?.AfterExecuteCmd();
            foreach (var item in _lstAudioAddCommand)
            {
                item.AfterExecuteCmd();
            }
            foreach (var item in _lstTextAnimationCommands)
            {
                item.AfterExecuteCmd();
            }
            _effectAddCommand?.AfterExecuteCmd();
            _motionAddCommand?.AfterExecuteCmd();
            _animationAddCommand?.AfterExecuteCmd();
            _textAddCommand?.AfterExecuteCmd();
            _transitionAddCommand?.AfterExecuteCmd();
            _visualEffectAddCommand?.AfterExecuteCmd();
            // A media add always decides the seek frame. Otherwise each later non-null child
            // overwrites the earlier one, so precedence from lowest to highest is first audio,
            // filter, motion, animation, text, transition, visual effect. With none of these, the
            // field keeps its previous value, which is 0 on the first run.
            if (_medisAddCommand != null)
            {
                _seekFrame = _medisAddCommand.SeekFrame;
            }
            else
            {
                if (_lstAudioAddCommand.Count > 0)
                {
                    _seekFrame = _lstAudioAddCommand.First().SeekFrame;
                }
                if (_effectAddCommand != null)
                {
                    _seekFrame = _effectAddCommand.SeekFrame;
                }
                if (_motionAddCommand != null)
                {
                    _seekFrame = _motionAddCommand.SeekFrame;
                }
                if (_animationAddCommand != null)
                {
                    _seekFrame = _animationAddCommand.SeekFrame;
                }
                if (_textAddCommand != null)
                {
                    _seekFrame = _textAddCommand.SeekFrame;
                }
                if (_transitionAddCommand != null)
                {
                    _seekFrame = _transitionAddCommand.SeekFrame;
                }
                if (_visualEffectAddCommand != null)
                {
                    _seekFrame = _visualEffectAddCommand.SeekFrame;
                }
            }
            // totalTime stays null unless a length-changing child exists, so listeners can tell an
            // unchanged length from a new value; Tag carries the same flag.
            int? totalTime = null;
            _updateTotalTime = _medisAddCommand != null || _transitionAddCommand != null || _lstAudioAddCommand.Count > 0 || _placeholderMediaCommand != null;
            if (_updateTotalTime)
            {
                totalTime = GetTotalTime();
            }
            var operResult = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterBatchMaterialAdd,
                SeekTime = _seekFrame,
                Tag = _updateTotalTime,
                TotalTime = totalTime
            };
            // A clip parameter refresh is requested for a filter, motion or visual effect.
            // ClipContent comes from the filter before the motion, and a visual effect overrides
            // both when present.
            if (_effectAddCommand != null || _motionAddCommand != null || _visualEffectAddCommand != null)
            {
                operResult.RefreshProperty = RefreshUIProperty.RefreshMediaParam;
                if (_effectAddCommand != null)
                {
                    operResult.ClipContent = _effectAddCommand.Selection;
                }
                else if (_motionAddCommand != null)
                {
                    operResult.ClipContent = _motionAddCommand.Selection;
                }
                if (_visualEffectAddCommand != null)
                {
                    operResult.ClipContent = _visualEffectAddCommand.CurrentClipContent;
                }
            }
            _logger.Log(LogFactory.LogType.Info, $"BatchMaterialAddCommand Begin Notify UI uid:{_uid}");
            // First notification: seek frame, optional total time and the clip for the parameter
            // panel.
            _afterExecCmd?.Invoke(operResult);
            _logger.Log(LogFactory.LogType.Info, $"BatchMaterialAddCommand End Notify UI uid:{_uid}");
            // The second notification always asks for thumbnails. It adds an automatic timeline
            // refresh when the length may have changed, and a plain timeline refresh otherwise;
            // the statuses are combined with |, so ProjectOperStatus is used as flags.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.RefreshThumbnail | (_updateTotalTime ? ProjectOperStatus.RefreshTimeLineAutometic : ProjectOperStatus.RefreshTimeLine),
                SeekTime = _seekFrame
            });
            // The selection goes out last, after the timeline refresh, as a third notification.
            SetSelection();
            _logger.Log(LogFactory.LogType.Info, $"BatchMaterialAddCommand End AfterExecuteCmd uid:{_uid}");
        }

        private int GetTotalTime()
        {
            // Asks TrackLogic for the furthest end time over the tracks; the logic object is
            // disposed right after the query.
            using (TrackLogic logic = new TrackLogic())
            {
                return logic.GetMaxTime();
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            // Hands the engine reply to each existing child, starting with media and audio, then
            // the placeholder and the clip-level and overlay additions.
            _medisAddCommand?.AfterCPPCmd(msg);
            foreach (var item in _lstAudioAddCommand)
            {
                item.AfterCPPCmd(msg);
            }
            _placeholderMediaCommand?.AfterCPPCmd(msg);
            _effectAddCommand?.AfterCPPCmd(msg);
            _motionAddCommand?.AfterCPPCmd(msg);
            _animationAddCommand?.AfterCPPCmd(msg);
            _textAddCommand?.AfterCPPCmd(msg);
            _transitionAddCommand?.AfterCPPCmd(msg);
            _visualEffectAddCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            // Merges child commands in a fixed order. Retiming and deleting existing texts and
            // animations come first, then media, audio and placeholder media, then the filter,
            // motion, animation, text, transition and visual-effect additions.
            CommandModel commandModel = new CommandModel();
            foreach (var item in _lstTextAnimationCommands)
            {
                var textAnimation = item.Execute();
                commandModel.Combine(textAnimation);
            }
            if (_medisAddCommand != null)
            {
                var medisAdd = _medisAddCommand.Execute();
                commandModel.Combine(medisAdd);
            }
            foreach (var item in _lstAudioAddCommand)
            {
                var audioAdd = item.Execute();
                commandModel.Combine(audioAdd);
            }
            // Placeholder media is resolved only after media and audio are queued, and only on the
            // first call; later calls reuse the same command so redo replays it.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                var command = _placeholderMediaCommand.Execute();
                commandModel.Combine(command);
            }
            if (_effectAddCommand != null)
            {
                var effectAdd = _effectAddCommand.Execute();
                commandModel.Combine(effectAdd);
            }
            if (_motionAddCommand != null)
            {
                var motionAdd = _motionAddCommand.Execute();
                commandModel.Combine(motionAdd);
            }
            if (_animationAddCommand != null)
            {
                var animationAdd = _animationAddCommand.Execute();
                commandModel.Combine(animationAdd);
            }
            if (_textAddCommand != null)
            {
                var textAdd = _textAddCommand.Execute();
                commandModel.Combine(textAdd);
            }
            if (_transitionAddCommand != null)
            {
                var transitionAdd = _transitionAddCommand.Execute();
                commandModel.Combine(transitionAdd);
            }
            if (_visualEffectAddCommand != null)
            {
                var visualEffectAddCommand = _visualEffectAddCommand.Execute();
                commandModel.Combine(visualEffectAddCommand);
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            // Undo order differs from Execute. An add or alter of placeholder media is undone
            // first, then audio newest-first, then media. A placeholder delete is undone only
            // after the media removal, and then the text-animation changes and the remaining
            // children follow in Execute order.
            CommandModel commandModel = new CommandModel();
            if (_placeholderMediaCommand != null)
            {
                if (_placeholderMediaCommand is AddPlaceholderMediaCommand ||
                    _placeholderMediaCommand is AlterPlaceholderMediaCommand)
                {
                    var command = _placeholderMediaCommand.UnExecute();
                    commandModel.Combine(command);
                }
            }
            // The reverse index loop undoes later audio clips before earlier ones, matching how
            // they were appended end to end.
            for (int i = _lstAudioAddCommand.Count - 1; i >= 0; i--)
            {
                var audioAdd = _lstAudioAddCommand[i].UnExecute();
                commandModel.Combine(audioAdd);
            }
            if (_medisAddCommand != null)
            {
                var medisAdd = _medisAddCommand.UnExecute();
                commandModel.Combine(medisAdd);
            }
            if (_placeholderMediaCommand != null)
            {
                if (_placeholderMediaCommand is DeletePlaceholderMediaCommand)
                {
                    var command = _placeholderMediaCommand.UnExecute();
                    commandModel.Combine(command);
                }
            }
            foreach (var item in _lstTextAnimationCommands)
            {
                var textAnimation = item.UnExecute();
                commandModel.Combine(textAnimation);
            }
            if (_effectAddCommand != null)
            {
                var effectAdd = _effectAddCommand.UnExecute();
                commandModel.Combine(effectAdd);
            }
            if (_motionAddCommand != null)
            {
                var motionAdd = _motionAddCommand.UnExecute();
                commandModel.Combine(motionAdd);
            }
            if (_animationAddCommand != null)
            {
                var animationAdd = _animationAddCommand.UnExecute();
                commandModel.Combine(animationAdd);
            }
            if (_textAddCommand != null)
            {
                var textAdd = _textAddCommand.UnExecute();
                commandModel.Combine(textAdd);
            }
            if (_transitionAddCommand != null)
            {
                var transitionAdd = _transitionAddCommand.UnExecute();
                commandModel.Combine(transitionAdd);
            }
            if (_visualEffectAddCommand != null)
            {
                var visualEffectAddCommand = _visualEffectAddCommand.UnExecute();
                commandModel.Combine(visualEffectAddCommand);
            }
            return commandModel;
        }

        /// <summary>
        /// 找媒体
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private AddClipContent FindMediaClip(int index)
        {
            // Looks up the timeline media clip at the given index through a short-lived
            // MediaLogic; callers treat null as nothing to attach to.
            using (ProjectService.TrackOper.Logic.Media.MediaLogic mediaLogic = new ProjectService.TrackOper.Logic.Media.MediaLogic())
            {
                return mediaLogic.FindByIndex(index);
            }
        }

        /// <summary>
        /// 执行媒体的添加
        /// </summary>
        private void InitMediaAddCommand()
        {
            // Only runs when the entity carries a media part; its Materials list is then filtered
            // and logged before the add is attempted.
            var media = _materialAddEntity.Media;
            if (media != null)
            {
                // Takes video materials plus any material with a TextType, whatever its _Type.
                // This is why InitTextAddCommand accepts only materials with an empty TextType.
                var materials = media.Materials.Where(data => data._Type == MaterialType.Video || !string.IsNullOrEmpty(data.TextType)).ToList();
                foreach (var item in materials)
                {
                    RecodeMediaUse(item);
                }
                if (materials.Count > 0)
                {
                    // Index and TitleIndex position the batch; a null result leaves _hasCommand
                    // unchanged.
                    _medisAddCommand = MedisOper.MedisAddFromMaterial(materials, media.Index, media.TitleIndex, _afterExecCmd);
                    if (_medisAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 记录媒体的使用
        /// </summary>
        private void RecodeMediaUse(MaterialModel material)
        {
            // Logs the file name without its folder as a material insert. It then records a
            // text-material behavior for text-typed items, or a project media behavior keyed by
            // ProjectID for system items; other materials get only the first log.
            string fileName = System.IO.Path.GetFileName(material.SourceFileAddress);
            base._userOperate?.MeterialOperate(UserOperateLogType.BasMaterial, fileName, OperateCommand.Insert, "Use user source material:" + fileName);
            if (!string.IsNullOrEmpty(material.TextType))
            {
                base._gAService?.RecordBehavior(new UserTextMaterial(material.DisplayName));
            }
            else if (material.IsSystem)
            {
                base._gAService?.RecordBehavior(new ProjectUseMediaModel(ProjectID));
            }
        }

        /// <summary>
        /// One-time lazy creation; the flag is set before the call, so a null result is not
        /// retried.
        /// </summary>
        private void InitPlaceholderMedia()
        {
            if (_initPlaceholderMedia)
                return;
            _initPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// 执行滤镜效果的添加
        /// </summary>
        private void InitEffectAddCommand()
        {
            // Filter path: usage is logged before the target clip is looked up. It is therefore
            // recorded even when the clip at Index is missing or text-typed, and in those cases no
            // filter command is made.
            var effect = _materialAddEntity.Effect;
            if (effect != null)
            {
                var material = effect.Material;
                if (material != null && material._Type == MaterialType.Filter)
                {
                    RecodeUseEffects(material, UserOperateLogType.BasUseEffect);
                    var media = FindMediaClip(effect.Index);
                    if (media == null || !string.IsNullOrEmpty(media.RawModel.TextType))
                    {
                        return;
                    }
                    _effectAddCommand = MedisOper.MedisEffectAdd(media, material, _afterExecCmd);
                    if (_effectAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 记录效果的使用
        /// </summary>
        /// <param name="material"></param>
        private void RecodeUseEffects(MaterialModel material, UserOperateLogType logType)
        {
            // Defaults to a filter record, and only VesUseEffects switches to the effect record,
            // so the filter and visual-effect paths share this method.
            RecordBaseModel baseModel = new UserFilterMaterial(material.DisplayName);
            if (logType == UserOperateLogType.VesUseEffects)
            {
                baseModel = new UserEffectMaterial(material.DisplayName);
            }
            base._userOperate?.MeterialOperate(logType, material.DisplayName, OperateCommand.Insert, "Use effects:" + material.DisplayName);
            base._gAService?.RecordBehavior(baseModel);
        }
        /// <summary>
        /// 执行镜头移动的添加
        /// </summary>
        private void InitMotionAddCommand()
        {
            // Same pattern as the filter path, for Move materials: log, find the clip, and skip
            // missing or text-typed clips.
            var motion = _materialAddEntity.Motion;
            if (motion != null)
            {
                var material = motion.Material;
                if (material != null && material._Type == MaterialType.Move)
                {
                    RecodeMotion(material);
                    var media = FindMediaClip(motion.Index);
                    if (media == null || !string.IsNullOrEmpty(media.RawModel.TextType))
                    {
                        return;
                    }
                    _motionAddCommand = MedisOper.MedisMotionAdd(media, material, _afterExecCmd);
                    if (_motionAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 记录移动效果
        /// </summary>
        private void RecodeMotion(MaterialModel material)
        {
            base._userOperate?.MeterialOperate(UserOperateLogType.ObSEtPanAndZoomMaterial, material.DisplayName, OperateCommand.Insert, "Use PanAndZoom:" + material.DisplayName);
            base._gAService?.RecordBehavior(new UserMotionMaterial(material.DisplayName));
        }
        /// <summary>
        /// 执行动画效果的添加
        /// </summary>
        private void InitAnimationAddCommand()
        {
            // Animations do not attach to a clip; they are placed by StartTime, Duration and
            // TrackLevel.
            var animation = _materialAddEntity.Animation;
            if (animation != null)
            {
                var material = animation.Material;
                if (material != null && material._Type == MaterialType.Animation)
                {
                    RecodeAnimation(material);
                    _animationAddCommand = AnimationOper.AnimationAdd(material, animation.StartTime, animation.Duration, animation.TrackLevel, _afterExecCmd);
                    if (_animationAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 记录动画效果的使用
        /// </summary>
        /// <param name="material"></param>
        private void RecodeAnimation(MaterialModel material)
        {
            base._userOperate?.MeterialOperate(UserOperateLogType.TxtSetEffectMaterial, material.DisplayName, OperateCommand.Insert, "Use Animation:" + material.DisplayName);
            base._gAService?.RecordBehavior(new UserAnimationMaterial(material.DisplayName));
        }
        /// <summary>
        /// 文本添加
        /// </summary>
        private void InitTextAddCommand()
        {
            // Only plain Text materials with an empty TextType are handled here, because
            // text-typed ones were already taken by InitMediaAddCommand.
            var text = _materialAddEntity.Text;
            if (text != null)
            {
                var material = text.Material;
                if (material != null && material._Type == MaterialType.Text && string.IsNullOrEmpty(material.TextType))
                {
                    RecodeText(material);
                    _textAddCommand = TextOper.AddTextFromMaterial(material, text.StartTime, text.Duration, text.TrackLevel, _afterExecCmd);
                    if (_textAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 记录文本使用
        /// </summary>
        private void RecodeText(MaterialModel material)
        {
            base._userOperate?.MeterialOperate(UserOperateLogType.AddCaptions, material.DisplayName, OperateCommand.Insert, "Use Text:" + material.DisplayName);
            base._gAService?.RecordBehavior(new UserTextMaterial(material.DisplayName));
        }
        /// <summary>
        /// 初始化转场的添加
        /// </summary>
        private void InitTransAddCommand()
        {
            // The transition is placed by Index alone, with no clip lookup before the add.
            var trans = _materialAddEntity.Trans;
            if (trans != null)
            {
                var material = trans.Material;
                if (material != null && material._Type == MaterialType.Trasition)
                {
                    RecodeTransitions(material);
                    _transitionAddCommand = MedisOper.TransAdd(material, trans.Index, _afterExecCmd);
                    if (_transitionAddCommand != null)
                    {
                        _hasCommand = true;
                    }
                }
            }
        }
        /// <summary>
        /// 保存转场的使用
        /// </summary>
        /// <param name="material"></param>
        private void RecodeTransitions(MaterialModel material)
        {
            base._userOperate?.MeterialOperate(UserOperateLogType.TranScene, material.DisplayName, OperateCommand.Insert, "Use Transit:" + material.DisplayName);
            base._gAService?.RecordBehavior(new UserTransitionsMaterial(material.DisplayName));
        }
        /// <summary>
        /// 音频添加
        /// </summary>
        private void InitAudioAddCommand()
        {
            // Lays music clips end to end from the frame returned by Unitity.GetAudioAddStartTime.
            // AudioAdd may shorten length through ref, and a shorter length or a null command ends
            // the loop, dropping later materials. Example: start 100 and two 300-frame clips, the
            // second cut to 200, give clips at 100 and 400; startTime ends at 600.
            var audio = _materialAddEntity.Audio;
            if (audio != null)
            {
                var materials = audio.Materials.Where(data => data._Type == MaterialType.Music).ToList();
                int trackLevel = audio.Index;
                int startTime = Unitity.GetAudioAddStartTime(audio.StartTime);
                audioBeginTime = startTime;
                foreach (var material in materials)
                {
                    RecodeAudio(material);
                    var length = material.FpsLength;
                    var command = AudioOper.AudioAdd(material, startTime, ref length, _afterExecCmd);
                    if (command == null)
                    {
                        break;
                    }
                    _lstAudioAddCommand.Add(command);
                    startTime += length;
                    _hasCommand = true;
                    if (length < material.FpsLength)
                    {
                        break;
                    }
                    trackLevel++;
                }
                // Last occupied frame: 599 in that example. With no music materials it is
                // audioBeginTime - 1.
                audioEndTime = startTime - 1;
            }
        }
        /// <summary>
        /// 保存音频使用
        /// </summary>
        /// <param name="material"></param>
        private void RecodeAudio(MaterialModel material)
        {
            // Every music use is logged, but only system music also gets a behavior record.
            base._userOperate?.MeterialOperate(UserOperateLogType.BgmMaterial, material.DisplayName, OperateCommand.Insert, "Use Music:" + material.DisplayName);
            if (material.IsSystem)
            {
                base._gAService?.RecordBehavior(new UserAudioMaterial(material.DisplayName));
            }
        }

        /// <summary>
        /// Order matters. The audio list must exist before anything uses it, and media and audio
        /// must be built before InitUpdateTextAnimationCommandByAudioAdd, which reads their times.
        /// </summary>
        private void InitCommand()
        {
            _lstAudioAddCommand = new List<AudioAddCommand>();
            InitMediaAddCommand();
            InitEffectAddCommand();
            InitMotionAddCommand();
            InitAnimationAddCommand();
            InitTextAddCommand();
            InitTransAddCommand();
            InitAudioAddCommand();
            InitUpdateTextAnimationCommandByAudioAdd();
            InitVisualEffectAddCommand();
        }

        /// <summary>
        /// 如果是添加视频，根据时间更新文本动画（文本、动画的时间）
        /// </summary>
        private void InitUpdateTextAnimationCommandByAudioAdd()
        {
            // Media begin and duration stay null when no media is added, and the audio times stay
            // null without audio. TrackLogic receives all four values and returns the texts and
            // animations to adjust. Each becomes an update-time command, or a text or animation
            // delete chosen by raw type; other types or actions add nothing.
            int? mediaAddBeginTime = null;
            int? mediaAddDuration = null;
            if (_medisAddCommand != null)
            {
                mediaAddBeginTime = _medisAddCommand.BeginTime;
                mediaAddDuration = _medisAddCommand.Duration;
            }
            List<TextAnimationEntity> lstTextAnimations;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                lstTextAnimations = trackLogic.FindTextAnimationByMediaAudioAdd(mediaAddBeginTime, mediaAddDuration, audioBeginTime, audioEndTime);
            }
            _lstTextAnimationCommands = new List<BaseCommand>();
            lstTextAnimations.ForEach(t =>
            {
                var textAnimation = t;
                if (t.Action == TextAnimationAction.UpdateTime)
                {
                    _lstTextAnimationCommands.Add(new UpdateTextAnimationBeginEndTimeCommand(textAnimation.ClipContent, textAnimation.BeginTime, textAnimation.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    if (t.ClipContent.RawModel._Type == MaterialType.Text)
                    {
                        _lstTextAnimationCommands.Add(new Text.DeleteTextCommand(textAnimation.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommands.Add(new Animation.DeleteAnimationCommand(textAnimation.ClipContent, _afterExecCmd));
                    }
                }
            });
        }


        /// <summary>
        /// 视觉效果素材添加
        /// </summary>
        private void InitVisualEffectAddCommand()
        {
            // Visual effects follow the filter pattern of logging then looking up the clip, but
            // log with VesUseEffects and expose their clip through CurrentClipContent.
            var visualEffectsEntity = _materialAddEntity.VisualEffects;
            if (visualEffectsEntity == null || visualEffectsEntity.Material._Type != MaterialType.VisualEffect)
            {
                return;
            }
            var material = visualEffectsEntity.Material;
            RecodeUseEffects(material, UserOperateLogType.VesUseEffects);

            var media = FindMediaClip(visualEffectsEntity.Index);
            if (media == null || !string.IsNullOrEmpty(media.RawModel.TextType))
            {
                return;
            }
            _visualEffectAddCommand = MedisOper.MedisVisualEffectAdd(media, material, _afterExecCmd);
            if (_visualEffectAddCommand != null)
            {
                _hasCommand = true;
            }
        }

        /// <summary>
        /// 设置选中
        /// </summary>
        private void SetSelection()
        {
            // Rebuilds the selection from scratch, skipping null selections. Media, filter, motion
            // and visual-effect clips go to AddClips, audio to AudioClips, animation and text to
            // TextAnimationClips, and transitions to AddTransitions.
            _selectionEneity.Clear();
            if (_medisAddCommand != null)
            {
                _selectionEneity.AddClips.AddRange(_medisAddCommand.AddClips);
            }
            foreach (var audio in _lstAudioAddCommand)
            {
                if (audio.Selection != null)
                {
                    _selectionEneity.AudioClips.Add(audio.Selection);
                }
            }
            if (_effectAddCommand != null && _effectAddCommand.Selection != null)
            {
                _selectionEneity.AddClips.Add(_effectAddCommand.Selection);
            }
            if (_motionAddCommand != null && _motionAddCommand.Selection != null)
            {
                _selectionEneity.AddClips.Add(_motionAddCommand.Selection);
            }
            if (_animationAddCommand != null && _animationAddCommand.Selection != null)
            {
                _selectionEneity.TextAnimationClips.Add(_animationAddCommand.Selection);
            }
            if (_textAddCommand != null && _textAddCommand.Selection != null)
            {
                _selectionEneity.TextAnimationClips.Add(_textAddCommand.Selection);
            }
            if (_transitionAddCommand != null && _transitionAddCommand.Selection != null)
            {
                _selectionEneity.AddTransitions.Add(_transitionAddCommand.Selection);
            }
            if (_visualEffectAddCommand != null && _visualEffectAddCommand.CurrentClipContent != null)
            {
                _selectionEneity.AddClips.Add(_visualEffectAddCommand.CurrentClipContent);
            }

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}

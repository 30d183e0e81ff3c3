/*
 * Trims a timeline clip by left and right offsets and bundles every change the trim causes into
 * one undoable command. The constructor logs the operation, then builds the trim child, the text
 * and animation updates or deletions the trim requires, and an audio fade edit when one is needed.
 * The placeholder media child is created on the first Execute. Execute and UnExecute both walk the
 * children in the same order (trim, fade, placeholder, text and animation) and end with a model
 * from TransitionLogic.UpdateAllVideoTransition. After execution the callback gets the trimmed
 * clip with a seek position, a total seek update and the new selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Animation;
using SelneTro.Bridge.SingleFlow.Project.PlaceholderMedia;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 画面trim命令
    /// </summary>
    internal class TrimMediaCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        /// <summary>
        /// These are added to the clip's In and Out respectively, so a negative right offset moves
        /// Out earlier.
        /// </summary>
        private int _trimLeft;
        private int _trimRight;

        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        private MedisTrimCommand _medisTrimCommand;
        /// <summary>
        /// Stays null when no fade change is needed. _placeholderMediaCommand stays null until the
        /// first Execute, and every use checks for null.
        /// </summary>
        private AudioEditCommand _medisAudioEditCommand;
        private List<BaseCommand> _lstTextAnimationCommand;
        private BaseCommand _placeholderMediaCommand;

        private SelectionEneity _selectionEneity;

        private int _seekTime;
        private bool _onitPlaceholderMedia = false;//是否已经操作过占位画面

        public TrimMediaCommand(AddClipContent clipContent, int trimLeft, int trimRight, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _clipContent = clipContent;
            _trimLeft = trimLeft;
            _trimRight = trimRight;
            _afterExecCmd = afterExecCmd;
            InitCommand();
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            _medisTrimCommand?.AfterExecuteCmd();
            _medisAudioEditCommand?.AfterExecuteCmd();

            // Seek uses Unitity.CalcBeginSeekTime unless only the right edge moved. Left 0 with
            // right -30 seeks with CalcEndSeekTime, while left 10 with any right value keeps the
            // begin position.
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            if (_trimLeft == 0 && _trimRight != 0)
            {
                _seekTime = Unitity.CalcEndSeekTime(_clipContent);
            }
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMedisTrim,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateTotalSeekFrame,
                SeekTime = _seekTime
            });

            // The text and animation children finish after both seek notifications, and selection
            // comes last.
            _lstTextAnimationCommand.ForEach(t2 =>
            {
                t2.AfterExecuteCmd();
            });
            //更新UI层选中的对象
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            //操作结果返回给UI
            _medisTrimCommand?.AfterCPPCmd(msg);
            _medisAudioEditCommand?.AfterCPPCmd(msg);
            _lstTextAnimationCommand.ForEach(t2 =>
            {
                t2.AfterCPPCmd(msg);
            });
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel cmdModel = new CommandModel();

            if (_medisTrimCommand != null)
            {
                var cmd = _medisTrimCommand.Execute();
                cmdModel.Combine(cmd);
            }

            if (_medisAudioEditCommand != null)
            {
                var cmd = _medisAudioEditCommand.Execute();
                cmdModel.Combine(cmd);
            }

            // Built lazily and then reused, so a redo replays the same placeholder command instead
            // of creating a new one.
            InitPlaceholderMedia();
            if (_placeholderMediaCommand != null)
            {
                var cmd = _placeholderMediaCommand.Execute();
                cmdModel.Combine(cmd);
            }

            _lstTextAnimationCommand.ForEach(t2 =>
            {
                var cmd = t2.Execute();
                cmdModel.Combine(cmd);
            });

            cmdModel.Combine(UpdateAllVideoTransition());
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel cmdModel = new CommandModel();

            // Undo visits the children in the same order as Execute rather than reversed, and
            // again finishes with the all-transition update.
            if (_medisTrimCommand != null)
            {
                var cmd = _medisTrimCommand.UnExecute();
                cmdModel.Combine(cmd);
            }

            if (_medisAudioEditCommand != null)
            {
                var cmd = _medisAudioEditCommand.UnExecute();
                cmdModel.Combine(cmd);
            }

            // This is null when Execute never ran, in which case there is nothing to undo for
            // placeholders.
            if (_placeholderMediaCommand != null)
            {
                var cmd = _placeholderMediaCommand.UnExecute();
                cmdModel.Combine(cmd);
            }

            _lstTextAnimationCommand.ForEach(t2 =>
            {
                var cmd = t2.UnExecute();
                cmdModel.Combine(cmd);
            });

            cmdModel.Combine(UpdateAllVideoTransition());
            return cmdModel;
        }

        private void InitCommand()
        {
            //GA相关日志（需要先处理原始素材，因为clipcontent在命令入队后(如果有占位符命令)，会变成clipcontent.material.FileName = "PlaceholderMedia"，且下面的tim命令会作修改，导致获取信息有误）
            RecodeOperate(_clipContent?.RawModel);

            // The trim child is built from the clip as it is before any trim.
            // InitUpdateMedisAudioCommand also reads the clip's In and Out at construction, before
            // Execute.
            _medisTrimCommand = new MedisTrimCommand(_clipContent, _trimLeft, _trimRight, _afterExecCmd, false);

            InitTextAnimationCommand();

            InitUpdateMedisAudioCommand();
        }

        /// <summary>
        /// trim操作记录日志
        /// </summary>
        /// <param name="material"></param>
        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("trim", $"Video Trim:{material?.FileName}", false);
            _gAService?.RecordBehavior(new MaterialTrimModel());
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitTextAnimationCommand()
        {
            _lstTextAnimationCommand = new List<BaseCommand>();

            AddClipContent clipContent = _clipContent;
            List<TextAnimationEntity> textAnimationEntities = null;
            using (TrackLogic trackLogic = new TrackLogic())
            {
                // TrackLogic decides which text and animation items the trim affects and whether
                // each is updated or deleted. Update entries carry the new begin and end times.
                textAnimationEntities = trackLogic.FindTextAnimationChangeByTrimMedia(clipContent, _trimLeft, _trimRight);
            }

            textAnimationEntities.ForEach(t =>
            {
                if (t.Action == TextAnimationAction.Update)
                {
                    _lstTextAnimationCommand.Add(new UpdateTextAnimationBeginEndTimeCommand(t.ClipContent, t.BeginTime, t.EndTime, _afterExecCmd));
                }
                else if (t.Action == TextAnimationAction.Delete)
                {
                    // Deleted items other than text (Text_Attachment) or Animation are skipped without a
                    // command.
                    if (t.ClipContent.RawModel._Type == MaterialType.Text_Attachment)
                    {
                        _lstTextAnimationCommand.Add(new DeleteTextCommand(t.ClipContent, _afterExecCmd));
                    }
                    else if (t.ClipContent.RawModel._Type == MaterialType.Animation)
                    {
                        _lstTextAnimationCommand.Add(new DeleteAnimationCommand(t.ClipContent, _afterExecCmd));
                    }
                }
            });
        }

        private void InitUpdateMedisAudioCommand()
        {
            Tuple<AudioEditPropertiesModel, AudioEditPropertiesModel> fadingTuple = null;

            // Example: In "100", Out "400", left 20 and right -50 give the range 120 to 350 for
            // the fade calculation. int.Parse throws on a non-numeric In or Out.
            int begin = int.Parse(_clipContent.In);
            int end = int.Parse(_clipContent.Out);
            int ibegin = begin + _trimLeft;
            int iend = end + _trimRight;

            using (MediaLogic logic = new MediaLogic())
            {
                fadingTuple = logic.CalcAudioFadeInOutBySetTrim(_clipContent, ibegin, iend, true);
                // A null tuple means no fade change, so the audio child is absent and every later
                // call skips it.
                if(fadingTuple!=null)
                {
                    _medisAudioEditCommand = new AudioEditCommand(_clipContent, fadingTuple.Item1, fadingTuple.Item2);//初始化不出队
                }
            }
        }

        //FMS-4751 trim的时候没有气泡命令会执行~~
        private void InitPlaceholderMedia()
        {
           // The flag is set before calling UpdatePlaceholderMedia, so even a null result is not
           // retried on later Executes.
           if (_onitPlaceholderMedia)
                return;

            _onitPlaceholderMedia = true;
            _placeholderMediaCommand = PlaceholderMediaOper.UpdatePlaceholderMedia(_afterExecCmd);
        }

        /// <summary>
        /// 设置选中的对象
        /// </summary>
        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        private CommandModel UpdateAllVideoTransition()
        {
            CommandModel commandModel;
            using (TransitionLogic logic = new TransitionLogic())
            {
                // Both Execute and UnExecute append this model after the models of every other
                // child.
                commandModel = logic.UpdateAllVideoTransition();
            }

            return commandModel;
        }
    }
}

/*
 * Trims a text or sticker clip as an undoable command by wrapping a TrimTextCommand, which is
 * built at construction after the operation is logged. Execute and UnExecute simply forward to
 * that inner command. AfterExecuteCmd refreshes the project, picks a seek time from whichever edge
 * moved, tells the callback about the trim and the seek frame, and reselects the clip.
 */
namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    using SelneTro.Bridge.Models;
    using SelneTro.Communication;
    using SelneTro.Models.JsonModels;
    using System;
    using SelneTro.ProjectService.TrackOper.Logic.Animation;
    using SelneTro.ProjectService.TrackOper.Logic.Text;
    using SelneTro.Models;
    using SelneTro.ProjectService;

    /// <summary>
    /// 动画贴纸修剪
    /// </summary>
    internal class TextTrimCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;

        private string _executeType;

        /// <summary>
        /// 左：首个关键帧发生改变-> 负数;尾部关键帧没有改变 ->0
        /// </summary>
        private int _leftChanged;

        /// <summary>
        /// do:(首个关键帧没有改变)左：首个关键帧发生改变-> 正数-首个关键帧;尾部关键帧没有改变 ->0
        ///undo:负数
        /// </summary>
        private int _rightChanged;

        /// <summary>
        /// 构造函数（选中区间发生变化）
        /// </summary>
        /// <param name="clipContent"></param>
        /// <param name="leftChanged"></param>
        /// <param name="rightChanged"></param>
        /// <param name="afterExecCmd"></param>
        public TextTrimCommand(AddClipContent clipContent, int leftChanged, int rightChanged, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _leftChanged = leftChanged;
            _rightChanged = rightChanged;
            _afterExecCmd = afterExecCmd;
            // InitCommand reads the clip's material and passes the stored changes on, so the
            // fields above must be set first.
            InitCommand();
            // The selection object is created once and cleared on each AfterExecuteCmd.
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            _trimTextCommand?.AfterExecuteCmd();
            // -1 means no edge changed. When both edges are non-zero the end edge wins, because
            // its check runs last. For example, left -200 and right 0 seek to BeginTime.
            _seekTime = -1;
            if (_leftChanged != 0)
            {
                _seekTime = _clipContent.BeginTime;
            }
            if (_rightChanged != 0)
            {
                _seekTime = _clipContent.EndTime;
            }
            var posInfo = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterTextAnimationTrim,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            };
            // The trim status carries the clip and the seek time. A separate UpdateSeekFrame
            // message with the same time follows.
            _afterExecCmd?.Invoke(posInfo);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime,
            });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimTextCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            CommandModel cmdModel = new CommandModel();
            if (_trimTextCommand != null)
            {
                CommandModel model = _trimTextCommand.Execute();
                cmdModel.Combine(model);
            }
            return cmdModel;
        }

        public override CommandModel UnExecute()
        {
            CommandModel cmdModel = new CommandModel();
            if (_trimTextCommand != null)
            {
                CommandModel model = _trimTextCommand.UnExecute();
                cmdModel.Combine(model);
            }
            return cmdModel;
        }

        private TrimTextCommand _trimTextCommand;

        private void InitCommand()
        {
            // 文本与动画贴纸修剪
            var resourceType = _clipContent?.RawModel;
            // Records the trim together with the material's file name. Nothing is logged when
            // _userOperate is null.
            RecodeOperate(resourceType);
            // The changes are handed on unmodified; the inner command negates them itself for
            // undo.
            _trimTextCommand = new TrimTextCommand(_clipContent, _leftChanged, _rightChanged, _afterExecCmd);
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("trim", "Text Trim:" + material.FileName, false);
        }

        private SelectionEneity _selectionEneity;

        private void SetSelection()
        {
            _selectionEneity.Clear();
            // The trimmed clip becomes the only selection.
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }

        private int _seekTime;
    }
}

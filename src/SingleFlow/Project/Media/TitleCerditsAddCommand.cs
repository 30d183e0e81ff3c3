/*
 * Places a title or credits clip at a track index as an image clip plus a text overlay over the
 * same frames, and removes both on undo. The image part is a MedisAddCommand built at construction
 * from either a material or an existing clip. The text part is built on the first Execute, because
 * it needs the begin frame found then and the image duration. Execute adds image then text,
 * UnExecute removes text then image, and each sets the frame to seek to.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Text;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class TitleCerditsAddCommand : BaseCommand
    {
        //
        //          Act 267 ~ 600
        //       +           \          添加片头片尾
        //          Act 267 ~ 600 
        //     +
        //          Act 267 ~ 600 
        //

        public int SeekFrame
        {
            get { return _seekFrame; }
        }

        /// <summary>
        /// Frame length of the image clip, or 0 when no image command was created.
        /// </summary>
        public int Duration
        {
            get
            {
                int duration = 0;
                if (_medisAddCommand != null)
                {
                    duration = _medisAddCommand.Duration;
                }
                return duration;
            }
        }



        private readonly MaterialModel _stMaterial;
        private readonly int _index;
        private readonly Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        private MedisAddCommand _medisAddCommand;
        private TextAddCommand _textAddCommand;
        /// <summary>
        /// Frame to seek to after undo.
        /// </summary>
        private int _upFrame;
        /// <summary>
        /// Track frame where the new clip starts, set by SetTitleCerditsIndex; it is also the text
        /// start and the seek frame after Execute.
        /// </summary>
        private int _beginTime;
        private int _seekFrame;

        private AddClipContent _addClipContent;

        public AddClipContent Selection
        {
            get
            {
                return _medisAddCommand.Selection;
            }
        }
        public TitleCerditsAddCommand(
            MaterialModel stMaterial, int index, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = stMaterial;
            _index = index;
            _afterExecCmd = afterExecCmd;
            // Each constructor sets only one of _stMaterial and _addClipContent, so only one
            // branch of InitCommand builds the image command.
            InitCommand();
        }
        public TitleCerditsAddCommand(AddClipContent addClipContent, int index, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _addClipContent = addClipContent;
            _index = index;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        #region 公共方法
        public override void AfterExecuteCmd()
        {
            // Forwarding to both children lets each report its own result through the shared
            // callback.
            _medisAddCommand?.AfterExecuteCmd();
            _textAddCommand?.AfterExecuteCmd();
        }

        public override void AfterCPPCmd(string msg)
        {
            _medisAddCommand?.AfterCPPCmd(msg);
            _textAddCommand?.AfterCPPCmd(msg);
        }
        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var rtnCmd = new CommandModel();
            // Placed when it runs, after the clips of the same paste or batch that come before it.
            SetTitleCerditsIndex();
            // 添加图片
            if (_medisAddCommand != null)
            {
                var cmd = _medisAddCommand.Execute();
                rtnCmd.Combine(cmd);
            }
            // 添加文字
            InItTextCommand(); 
            if (_textAddCommand != null)
            {
                var cmd = _textAddCommand.Execute();
                rtnCmd.Combine(cmd);
            }

            _seekFrame = _beginTime;
            return rtnCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var rtnCmd = new CommandModel();
            // 撤销删除文字
            if (_textAddCommand != null)
            {
                // Undo runs in the reverse of Execute's order, text before image.
                var cmd = _textAddCommand.UnExecute();
                rtnCmd.Combine(cmd);
            }
            // 撤销添加图片
            if (_medisAddCommand != null)
            {
                var cmd = _medisAddCommand.UnExecute();
                rtnCmd.Combine(cmd);
            }
            _seekFrame = _upFrame;
            return rtnCmd;
        }
        #endregion

        #region 保护方法
        private void InitCommand()
        {
            if (_stMaterial != null)
            {
                _medisAddCommand = new MedisAddCommand(_afterExecCmd, _stMaterial, _index);
            }
            if (_addClipContent != null)
            {
                _medisAddCommand = new MedisAddCommand(_addClipContent, _afterExecCmd);
            }
        }

        /// <summary>
        /// Built only once, so on redo the text keeps the begin frame from the first Execute.
        /// </summary>
        private void InItTextCommand() 
        {
            if (_textAddCommand != null)
                return;
            if (_stMaterial != null)
            {
                _textAddCommand = new TextAddCommand(
                    _stMaterial,
                    _beginTime,
                    _medisAddCommand.Duration,
                    1,
                    _afterExecCmd,
                    true);
            }
            if (_addClipContent != null) 
            {
                _textAddCommand = new TextAddCommand(
                    _addClipContent.RawModel,
                    _beginTime,
                    _medisAddCommand.Duration,
                    1,
                    _afterExecCmd,
                    true);
            }
        }

        /// <summary>
        /// 根据index定位片头片尾的index
        /// </summary>
        private void SetTitleCerditsIndex()
        {
            // If a clip already sits at _index, the new one takes its start frame and undo seeks
            // there. Otherwise it goes right after clip _index-1: if that clip spans 0 to 266, the
            // begin frame is 267 and undo seeks to 0. If neither clip exists, both frames keep
            // their earlier values, which are 0 on the first run.
            AddClipContent slidePreClip;
            using (var mediaLogic = new MediaLogic())
            {
                slidePreClip = mediaLogic.FindByIndex(_index);
                // 如果当前slideClip存在
                if (slidePreClip != null)
                {
                    _beginTime = slidePreClip.BeginTime;    // 轨道上的原位置
                    _upFrame = _beginTime;
                    return;
                }
                // slideClip不存在，往前面一位（index--），找到前面一个数据，用其位置
                slidePreClip = mediaLogic.FindByIndex(_index - 1);
                if (slidePreClip != null)
                {
                    _beginTime = slidePreClip.EndTime + 1;  // 要从前一个末尾+1开始
                    _upFrame = slidePreClip.BeginTime;
                }
            }
        }

        #endregion
    }
}

/*
 * Applies one filter material to a set of video clips as a single undoable command, creating one
 * filter-add child for each clip without a text type. With no clip list, every non-text clip from
 * the media logic is used and the command is marked as apply-all. Otherwise the given clips are
 * used and also become the new selection. Execute, UnExecute and the native-message hook fan out
 * to the children, and AfterExecuteCmd reports a seek point taken from the first non-text clip by
 * index.
 */
using SelneTro.Bridge.SingleFlow.Project.Media.Filters;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.ReflectCommand;
using SelneTro.Communication;
using SelneTro.GAService.Models;
using SelneTro.Infrastructure.Helpers;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 改变媒体上素材效果应用到所有素材
    /// 选中单个效果或者FilterSet
    /// </summary>
    internal class MediaEffectApplyAllCommand : BaseCommand
    {
        /// <summary>
        /// Optional callback, passed to every child and used for the result, seek and selection
        /// notifications.
        /// </summary>
        private Action<ProjectOperEntity> _afterExecCmd;

        //媒体
        private MaterialModel _stMaterial;

        //执行命令类型
        private string _executeType;

        #region 命令队列

        //GT-MEDIA-FIL-ADD 加滤镜效果——全部视频片段
        private List<FilterAddCommand> _lstEffectAddCommand;

        #endregion

        //执行选中的素材
        private SelectionEneity _selectionEneity;

        //视频片段的集合，传入为null或空时为所有的视频片段
        private List<AddClipContent> _lstMedia;

        //第一个选中片段的当前位置
        private int _currentPoint;

        //是否是ApplyAll,如果是全部，返回的片段为null
        private bool _applyAll;

        /// <summary>
        /// Usage is recorded after InitCommand, so it is logged however many clips qualify.
        /// </summary>
        public MediaEffectApplyAllCommand(MaterialModel stMaterial, List<AddClipContent> lstMedia = null, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = stMaterial;
            _afterExecCmd = afterExecCmd;
            _lstMedia = lstMedia;

            _selectionEneity = new SelectionEneity();

            InitCommand();

            //使用滤镜操作统计输出
            RecodeOperate(_stMaterial);
        }

        private void RecodeOperate(MaterialModel material)
        {
            _userOperate?.MeterialOperate(UserOperateLogType.UseMaterials, material.DisplayName, OperateCommand.Apply, "Use effects:" + material.DisplayName);
            _gAService?.RecordBehavior(new UserFilterMaterial(material.DisplayName));
            _gAService?.RecordBehavior(new Effectapplytoall());
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();

            foreach (var cmd in _lstEffectAddCommand)
            {
                cmd.AfterExecuteCmd();
            }

            // In apply-all mode no clip is reported. Otherwise the first clip in the given list
            // order is reported, which may differ from the clip used for the seek point.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMediaEffectApplyAll,
                ClipContent = _applyAll ? null : _lstMedia?.FirstOrDefault(),
                SeekTime = _currentPoint
            });

            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _currentPoint
            });

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // Every child receives the same message; this command adds no handling of its own.
            foreach (var cmd in _lstEffectAddCommand)
            {
                cmd.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel stCommandModel = new CommandModel();

            foreach (var cmd in _lstEffectAddCommand)
            {
                CommandModel stMedisTrimCommand = cmd.Execute();
                stCommandModel.Combine(stMedisTrimCommand);
            }

            return stCommandModel;
        }
        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel stCommandModel = new CommandModel();

            foreach (var cmd in _lstEffectAddCommand)
            {
                CommandModel stMedisTrimCommand = cmd.UnExecute();
                stCommandModel.Combine(stMedisTrimCommand);
            }

            return stCommandModel;
        }

        private void InitCommand()
        {
            _lstEffectAddCommand = new List<FilterAddCommand>();

            //传入为null或空
            if (_lstMedia == null || _lstMedia.Count == 0)
            {
                // Replaces the list with all non-text clips and sets _applyAll, which keeps the
                // selection empty and makes the reported clip null.
                InitApplyAllCommand();
            }

            // Example: clips with Index 4 (no text type) and Index 2 (text type set) sort to 2, 4;
            // the text clip is skipped, so the seek starts from Index 4. If every clip is text,
            // the first clip in list order is used instead.
            AddClipContent stMedis = _lstMedia?.OrderBy(t => t.Index).Where(c => string.IsNullOrEmpty(c.RawModel.TextType))?.FirstOrDefault();

            if (stMedis != null)
            {
                _currentPoint = Unitity.CalcBeginSeekTime(stMedis);
            }
            else if (_lstMedia.Count > 0)
            {
                _currentPoint = Unitity.CalcBeginSeekTime(_lstMedia.First());
            }

            // Runs in both modes, once _lstMedia has been filled.
            InitApplySelectedCommand();
        }

        private void InitApplyAllCommand()
        {
            //取所有的视频片段
            _applyAll = true;
            using (MediaLogic stLogic = new MediaLogic())
            {
                _lstMedia = stLogic.GetAllNotTextClip();
            }
        }

        private void InitApplySelectedCommand()
        {
            // In apply-all mode the selection stays empty; otherwise every given clip is selected,
            // including text clips that get no filter.
            foreach (var c in _lstMedia)
            {
                if (!_applyAll)
                {
                    _selectionEneity.AddClips.Add(c);
                }
                // Only clips whose raw model has no text type receive a filter command.
                if (string.IsNullOrEmpty(c.RawModel.TextType))
                {
                    _lstEffectAddCommand.Add(new FilterAddCommand(c, _stMaterial, _afterExecCmd));
                }
            }
        }

        private void SetSelection()
        {
            // Sends the selection built during construction, which is empty in apply-all mode.
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}

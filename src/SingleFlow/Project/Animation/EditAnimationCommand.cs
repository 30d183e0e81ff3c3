/*
 * Applies a change of transform and scale properties to one animation clip, and reverses it by
 * swapping the source and destination property sets. Both directions go through
 * AnimationLogic.EditProperty. The constructor records the edit to the user-operation recorder and
 * the logger. A first-run flag makes the first AfterExecuteCmd call attach the new properties to
 * its notification without moving the seek frame or the selection. Every later call, coming from
 * redo or undo, also seeks to the clip start and selects the clip.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Animation;
using SelneTro.Communication;

namespace SelneTro.Bridge.SingleFlow.Project.Animation
{
    /// <summary>
    /// 编辑动画命令
    /// </summary>
    class EditAnimationCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private ResizeEditPropertiesModel _srcEditProperties;
        private ResizeEditPropertiesModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;
        SelectionEneity _selectionEneity;
        /// <summary>
        /// True until the first AfterExecuteCmd completes; it separates the initial apply from
        /// later redo and undo calls.
        /// </summary>
        private bool _firstExecute = true;
        /// <summary>
        /// 构造函数
        /// </summary>
        public EditAnimationCommand(AddClipContent clipContent, ResizeEditPropertiesModel srcEditProperties, ResizeEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;

            RecodeUserOper();
            _selectionEneity = new SelectionEneity();
        }

        #region 实现接口
        public override void AfterExecuteCmd()
        {
            RefreshProject();

            // The notification's seek time comes from Unitity.CalcBeginSeekTime, while the later
            // seek-frame update uses the raw BeginTime.
            int beginSeekTime = Unitity.CalcBeginSeekTime(_clipContent);

            var entity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterEditAnimation,
                ClipContent = _clipContent,
                SeekTime = beginSeekTime,
            };
            // Only the first notification carries the destination properties as Tag; later ones
            // leave Tag unset.
            if (_firstExecute)
            {
                entity.Tag = _desEditProperties;
            }
            _afterExecCmd?.Invoke(entity);

            // From the second call on, the seek frame moves to the clip start and the clip is then
            // selected.
            if (!_firstExecute)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _clipContent.BeginTime
                });
            }

            if (!_firstExecute)
            {
                SetSelection();
            }
            // Cleared after the first call, so every following call takes the redo and undo path.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var cmd = new CommandModel();
            EditProperty(_srcEditProperties, _desEditProperties, cmd);
            return cmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var cmd = new CommandModel();
            // Undo passes the two property sets in reverse order, restoring the source values.
            EditProperty(_desEditProperties, _srcEditProperties, cmd);
            return cmd;
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 编辑动画属性
        /// </summary>
        private void EditProperty(ResizeEditPropertiesModel srcResizeModel, ResizeEditPropertiesModel destResizeModel, CommandModel stCmd)
        {
            using (var logic = new AnimationLogic())
            {
                var stInfo = logic.EditProperty(_clipContent, srcResizeModel, destResizeModel);
                stCmd.Combine(stInfo);
            }
        }
        /// <summary>
        /// 记录用户操作
        /// </summary>
        private void RecodeUserOper()
        {
            // Nothing is recorded when no clip was supplied.
            if (_clipContent != null)
            {
                var fileName = _clipContent.RawModel.SourceFileAddress;
                // The same text goes to the user-action log here and, through RecodeOperate, to
                // the user-operation recorder under the "property" category.
                string operAction =
                    $"Animation File:{fileName},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
                RecodeOperate(_clipContent.RawModel);
                _logger.Log(LogType.UserAction, operAction);
            }
        }
        /// <summary>
        /// 记录属性改变操作
        /// </summary>
        private void RecodeOperate(MaterialModel material)
        {
            var fileName = material.SourceFileAddress;
            var operAction = $"Animation File:{fileName},Tranform_X:{_desEditProperties.Transform_X},Transform_Y:{_desEditProperties.Transform_Y},Scale_X:{_desEditProperties.Scale_X},Scale_Y:{_desEditProperties.Scale_Y}";
            _userOperate.GeneralOperate("property", operAction, false);
        }

        private void SetSelection()
        {
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
        #endregion
    }
}

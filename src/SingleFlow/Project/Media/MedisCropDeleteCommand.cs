/*
 * Removes a clip's crop filter as an undoable step. The constructor keeps the clip's current crop
 * filter from EffectIds. Execute asks MediaLogic to delete the crop, and UnExecute passes the kept
 * filter to MediaLogic.ChangeCrop to restore it. AfterExecuteCmd refreshes the project, sends the
 * crop-edit and seek notices with the clip's begin seek time, and then reselects the clip.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
 
namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class MedisCropDeleteCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// 裁剪的数据，通过删除裁剪获取的，用于恢复裁剪
        /// </summary>
        private AddFilterContent _stFilterCrop;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        /// <summary>
        /// 删除媒体裁剪
        /// </summary>
        public MedisCropDeleteCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._afterExecCmd = afterExecCmd;

            // Find returns the first filter whose FilterType string equals the Crop enum name, or
            // null if the clip has none. The value is captured at construction, so it holds the
            // crop as it was before Execute removes it.
            this._stFilterCrop = _clipContent.EffectIds.Find(t => t.FilterType == FilterType.Crop.ToString());

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The seek time is recomputed after the refresh, and the same value goes into both the
            // crop-edit and the UpdateSeekFrame notices.
            _seekTime = Unitity.CalcBeginSeekTime(_clipContent);
            _afterExecCmd.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterMedisCropEdit,
                ClipContent = _clipContent,
                SeekTime = _seekTime
            });
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = _seekTime
            });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            // Each call starts a new CommandModel and lets the helper merge MediaLogic's result
            // into it. Repeated calls therefore never mix results.
            CommandModel stCmd = new CommandModel();
            DeleteCrop(stCmd);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            RecoveryCrop(stCmd);

            return stCmd;
        }

        /// <summary>
        /// 恢复裁剪
        /// </summary>
        /// <param name="stCmd"></param>
        private void RecoveryCrop(CommandModel stCmd)
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                // The restore reuses the filter object captured at construction, so every undo
                // applies the same crop data.
                var cmd = mediaLogic.ChangeCrop(_clipContent, _stFilterCrop);
                stCmd.Combine(cmd);
            }
        }

        /// <summary>
        /// 删除裁剪
        /// </summary>
        /// <param name="stCmd"></param>
        private void DeleteCrop(CommandModel stCmd)
        {
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                var cmd = mediaLogic.DeleteCrop(_clipContent);
                stCmd.Combine(cmd);
            }
        }

        /// <summary>
        /// 通知主线程，设置选中媒体
        /// </summary>
        private void SetSelection()
        {
            // The shared selection is cleared and then filled with only this clip, then sent to
            // the callback.
            _selectionEneity.Clear();
            _selectionEneity.AddClips.Add(_clipContent);

            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity
            });
        }
    }
}

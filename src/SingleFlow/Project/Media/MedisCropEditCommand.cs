/*
 * Changes a clip's crop rectangle and ratio mode as an undoable step. The constructor copies the
 * old and new CropEditModel values into two CropStruct snapshots. Execute applies the new snapshot
 * and UnExecute the old one, both through ChangeCrop, which merges the command model MediaLogic
 * builds into a new result. Afterwards the project is refreshed, the preview is moved to the
 * clip's begin seek time, and the clip is selected.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.Crop;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using System;
 
namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    class MedisCropEditCommand : BaseCommand
    {
        private AddClipContent _clipContent;
        private CropEditModel _srcEditProperties;
        private CropEditModel _desEditProperties;
        private Action<ProjectOperEntity> _afterExecCmd;
        private string _executeType;

        /// <summary>
        /// Both snapshots hold property values copied at construction. Reassigning a CropEditModel
        /// property later does not change what undo or redo applies.
        /// </summary>
        private CropStruct _srcRotation;
        private CropStruct _changeRotation;

        private SelectionEneity _selectionEneity;
        private int _seekTime;
        public MedisCropEditCommand(AddClipContent clipContent,
            CropEditModel srcEditProperties,
            CropEditModel desEditProperties,
            Action<ProjectOperEntity> afterExecCmd)
        {
            this._clipContent = clipContent;
            this._srcEditProperties = srcEditProperties;
            this._desEditProperties = desEditProperties;
            this._afterExecCmd = afterExecCmd;

            // The ratio mode, the four edges and the crop-max info are all strings and are passed
            // to MediaLogic as they are, without parsing here.
            this._srcRotation = new CropStruct
            {
                RatioMode = this._srcEditProperties.RatioMode,
                Left = this._srcEditProperties.Left,
                Top = this._srcEditProperties.Top,
                Right = this._srcEditProperties.Right,
                Bottom = this._srcEditProperties.Bottom,
                CropMaxInfo = _srcEditProperties.CropMaxInfo
            };

            this._changeRotation = new CropStruct
            {
                RatioMode = this._desEditProperties.RatioMode,
                Left = this._desEditProperties.Left,
                Top = this._desEditProperties.Top,
                Right = this._desEditProperties.Right,
                Bottom = this._desEditProperties.Bottom,
                CropMaxInfo = _desEditProperties.CropMaxInfo,
            };

            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The seek time comes from the clip after RefreshProject. The same value is sent with
            // both AfterMedisCropEdit and UpdateSeekFrame.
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
            CommandModel stCmd = new CommandModel();
            // The arguments must keep ChangeCrop's order: ratio mode, left, top, right, bottom,
            // crop-max info, then the model to merge into.
            ChangeCrop(_changeRotation.RatioMode,
                _changeRotation.Left,
                _changeRotation.Top,
                _changeRotation.Right,
                _changeRotation.Bottom,
                _changeRotation.CropMaxInfo, stCmd);

            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stCmd = new CommandModel();
            // Undo calls the same path as Execute with the source snapshot, so the crop data is
            // simply set back, not computed in reverse.
            ChangeCrop(_srcRotation.RatioMode,
                _srcRotation.Left,
                _srcRotation.Top,
                _srcRotation.Right,
                _srcRotation.Bottom,
                _srcRotation.CropMaxInfo, stCmd);

            return stCmd;
        }

        /// <summary>
        /// 变化裁剪
        /// </summary>
        /// <param name="ratioMode"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        /// <param name="cropMaxInfo"></param>
        /// <param name="stCmd"></param>
        private void ChangeCrop(string ratioMode, string left, string top, string right, string bottom, string cropMaxInfo, CommandModel stCmd)
        {
            // A new MediaLogic is used per call and disposed once its command has been merged into
            // stCmd.
            using (MediaLogic mediaLogic = new MediaLogic())
            {
                var cmd = mediaLogic.ChangeCrop(_clipContent, ratioMode, left, top, right, bottom, cropMaxInfo);
                stCmd.Combine(cmd);
            }
        }

        /// <summary>
        /// 通知主线程，设置选中媒体
        /// </summary>
        private void SetSelection()
        {
            // The clip becomes the only selected item, using the same SelectionEneity instance on
            // every call.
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

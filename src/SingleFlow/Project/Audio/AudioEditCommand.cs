/*
 * Applies an audio property edit by passing Execute and UnExecute to an inner EditAudioCommand.
 * After each run it refreshes the project, reports the edit, seeks, and reselects the clip. The
 * first AfterExecuteCmd is handled differently from later ones, which follow an undo or a redo.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class AudioEditCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        AudioEditPropertiesModel _srcEditProperties;
        AudioEditPropertiesModel _desEditProperties;
        Action<ProjectOperEntity> _afterExecCmd;

        string _executeType;
        EditAudioCommand _editAudioCommand;

        SelectionEneity _selectionEneity;
        bool _firstExecute = true;
        int _seekTime;

        public AudioEditCommand(AudioClipContent audioClipContent, AudioEditPropertiesModel srcEditProperties,
            AudioEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;
            _editAudioCommand = new EditAudioCommand(_audioClipContent, _srcEditProperties, _desEditProperties, _afterExecCmd);

            // Logs the user operation with the material's source path; when no logger is set, the
            // ?. call skips it.
            RecodeOperate(_audioClipContent.ClipData.RawModel);

            _selectionEneity = new SelectionEneity();
        }

        void RecodeOperate(MaterialModel material)
        {
            _userOperate?.GeneralOperate("property", "Music Property:" + material?.SourceFileAddress, false);
        }

        public override void AfterExecuteCmd()
        {
            _seekTime = -1; // 修改音频的开始时间，不改变帧

            RefreshProject();            
            _editAudioCommand?.AfterExecuteCmd();

            ProjectOperEntity projectOperEntity = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.AfterAudioEdit,
                AudioClipContent = _audioClipContent,
            };

            _selectionEneity.UpdateSelectionEdit = true;  // 是第一次更新编辑属性面板
            // On the first run there is no seek and no edit-panel refresh. On later runs, for
            // example an undo of a clip that begins at 120, SeekTime 120 is sent here and again
            // through UpdateSeekFrame.
            if (_firstExecute)
            {
                _selectionEneity.UpdateSelectionEdit = false; // 与预期不符合
            }
            else
            {
                _seekTime = _audioClipContent.ClipData.BeginTime;
            }
            projectOperEntity.SeekTime = _seekTime;
            _afterExecCmd?.Invoke(projectOperEntity);

            // 第一次执行的时候什么也不做
            if (!_firstExecute)
            {
                _afterExecCmd?.Invoke(new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime,
                });
            }
            // The flag is cleared after the first report, so it relies on the first
            // AfterExecuteCmd following the initial Execute.
            _firstExecute = false;

            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            // Execute and UnExecute return the inner command's result unchanged, so this class
            // adds only the notifications.
            return _editAudioCommand.Execute();
        }

        public override CommandModel UnExecute()
        {
            return _editAudioCommand.UnExecute();
        }

        private void SetSelection()
        {
            // The shared selection object is cleared and refilled, so it holds just this clip when
            // it is sent.
            _selectionEneity.Clear();
            _selectionEneity.AudioClips.Add(_audioClipContent);
            _afterExecCmd?.Invoke(new ProjectOperEntity()
            {
                Status = ProjectOperStatus.SetSelection,
                Selection = _selectionEneity,
            });
        }
    }
}

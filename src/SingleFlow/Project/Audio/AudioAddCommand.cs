/*
 * Adds an audio clip at a start time and first makes room for it. At construction it asks
 * AudioLogic which existing clips conflict with that start time, and it prepares a delete for one
 * clip and a right-edge trim for another. Execute runs the delete, then the trim, then the add,
 * and merges their commands into one. UnExecute removes the new clip first and then restores the
 * deleted and trimmed clips. The notification and native-message hooks are forwarded to the same
 * sub-commands.
 */
using System;
using System.Collections.Generic;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Audio;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class AudioAddCommand : BaseCommand
    {
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        MaterialModel _stMaterial;
        int _startTime;
        int _in;
        int _duration;
        double _speed;
        bool _reverse;
        List<AddFilterContent> _filterContentList;
        bool _isSplit;
        AddAudioCommand _addAudioCommand;       
        DeleteAudioCommand _deleteAudioCommand;
        TrimAudioAndEffectCommand _trimAudioAndEffectCommand;

        /// <summary>
        /// 为后续指令提供选中的Audio，需要在AddAudioCommand之后执行
        /// </summary>
        public AudioClipContent Selection
        {
            // Returns the inner add command's selection, so it is the new clip after Execute and
            // null after UnExecute.
            get { return _addAudioCommand.Selection; }
        }

        // note: 解决添加功能后，seekTime的方法:等待添加完成后，并且主进程没有再次播放的情况下，再添加seek
        int _seekFrame = -1;
        /// <summary>
        /// Stays -1 until AfterExecuteCmd finds a clip, and then holds that clip's begin time.
        /// </summary>
        public int SeekFrame { get => _seekFrame; }

        public AudioAddCommand(MaterialModel materialModel, int startTime, int clipIn, int duration, double speed, bool reverse,
            List<AddFilterContent> filterContentList, bool isSplit = false, Action<ProjectOperEntity> afterExecCmd = null)
        {
            _stMaterial = materialModel;
            _startTime = startTime;
            _in = clipIn;
            _duration = duration;
            _speed = speed;
            _reverse = reverse;
            _filterContentList = filterContentList;
            _isSplit = isSplit;
            _afterExecCmd = afterExecCmd;
            InitCommand();
        }

        /// <summary>
        /// Plain add: the clip starts at frame 0 of the material, with speed 1, no reverse, no
        /// effects and no split.
        /// </summary>
        public AudioAddCommand(MaterialModel materialModel, int startTime, int duration,
            Action<ProjectOperEntity> afterExecCmd = null)
            : this(materialModel, startTime, 0, duration, 1, false, null, false, afterExecCmd)
        {

        }

        public override void AfterExecuteCmd()
        {
            if (_addAudioCommand == null)
            {
                return;
            }

            // The project is refreshed before any sub-command reports, so receivers see the
            // updated state. The reports then follow the Execute order of delete, trim and add.
            RefreshProject();           

            _deleteAudioCommand?.AfterExecuteCmd();
            _trimAudioAndEffectCommand?.AfterExecuteCmd();

            //必须在_addAudioCommand?.AfterExecuteCmd();之前调用
            AudioClipContent audio = _addAudioCommand.AudioClipContent;
            _addAudioCommand?.AfterExecuteCmd();

            if (audio != null)
            {
                // This is also set after an undo, because the inner command keeps its clip after
                // UnExecute.
                _seekFrame = audio.ClipData.BeginTime;
            }
        }

        public override void AfterCPPCmd(string msg)
        {
            _deleteAudioCommand?.AfterCPPCmd(msg);
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
            _addAudioCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            CommandModel execCommand = new CommandModel();
            if (_deleteAudioCommand != null)
            {
                CommandModel deleteCommand = _deleteAudioCommand.Execute();
                execCommand.Combine(deleteCommand);
            }
            if (_trimAudioAndEffectCommand != null)
            {
                CommandModel trimCommand = _trimAudioAndEffectCommand.Execute();
                execCommand.Combine(trimCommand);
            }
            if (_addAudioCommand != null)
            {
                CommandModel addCommand = _addAudioCommand.Execute();
                execCommand.Combine(addCommand);
            }

            return execCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            CommandModel execCommand = new CommandModel();

            // Removing the added clip comes first here, the reverse of Execute, where the add ran
            // last.
            if (_addAudioCommand != null)
            {
                CommandModel addCommand = _addAudioCommand.UnExecute();
                execCommand.Combine(addCommand);
            }
            if (_deleteAudioCommand != null)
            {
                CommandModel command = _deleteAudioCommand.UnExecute();
                execCommand.Combine(command);
            }
            if (_trimAudioAndEffectCommand != null)
            {
                CommandModel trimCommand = _trimAudioAndEffectCommand.UnExecute();
                execCommand.Combine(trimCommand);
            }

            return execCommand;
        }  

        private void InitCommand()
        {
            // The conflict lookup runs once, at construction, against the project as it is before
            // this command executes.
            FindTrimDeleteAudioByAddAudio();

            _addAudioCommand = new AddAudioCommand(_stMaterial, _startTime, _in, _duration, _speed, _reverse,
                _filterContentList, _isSplit, _afterExecCmd);
        }

        private void FindTrimDeleteAudioByAddAudio()
        {
            List<AudioOperEntity> list = new List<AudioOperEntity>();
            using (AudioLogic logic = new AudioLogic())
            {
                list = logic.FindTrimDeleteAudioByAddAudio(_startTime);
            }

            // Each matching entry replaces the previous one in its field, so at most one delete
            // and one trim are held. Entries with any other action are ignored.
            foreach (var entity in list)
            {
                if (entity.Action == AudioOperAction.Delete)
                {
                    _deleteAudioCommand = new DeleteAudioCommand(entity.ClipContent, _afterExecCmd);
                }
                else if (entity.Action == AudioOperAction.Out)
                {
                    // Out trims only the right edge: the left change is 0, the right change is the
                    // entity's Change, and split is off.
                    _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(entity.ClipContent, 0, entity.Change, false, _afterExecCmd);
                }
            }
        }
    }
}

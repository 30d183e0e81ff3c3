/*
 * Adds one audio clip, with its effects, to the project as a reversible command and deletes it
 * again on undo. The clip is either built from a material and timing values or taken from an
 * existing clip object. After the first successful Execute the resulting clip is kept in a field,
 * so each later Execute re-adds that same object and UnExecute deletes it. After each run the host
 * calls AfterExecuteCmd, which reports the clip through the callback.
 */
using System;
using System.Collections.Generic;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Project.Media.Apply;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Audio;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    class AddAudioCommand : BaseCommand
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
        /// <summary>
        /// Null until a clip exists. The caller sets it for re-add and paste, or the first
        /// successful Add sets it; while it is still null, Delete and AfterExecuteCmd do nothing.
        /// </summary>
        AudioClipContent _audioClipContent;
        bool _isSplit;
        bool _restoreMedia;

        /// <summary>
        /// Execute sets this to the clip and UnExecute sets it back to null, so it shows whether
        /// the clip is currently on the timeline.
        /// </summary>
        public AudioClipContent Selection; // 用于撤销重做时定位正确的audioClip

        public AudioClipContent AudioClipContent
        {
            get { return _audioClipContent; }
        }

        ProjectOperEntity _projectOper;
        public ProjectOperEntity ProjectOper
        {
            get { return _projectOper; }
        }

        public AddAudioCommand(MaterialModel materialModel, int startTime, int clipIn, int duration, double speed, bool reverse, 
            List<AddFilterContent> filterContentList, bool isSplit = false, 
            Action<ProjectOperEntity> afterExecCmd = null)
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
            _isPaste = false;
        }

        /// <summary>
        /// Re-adds an existing clip with the given effect list; no timing values are stored because
        /// Add uses the clip's own data.
        /// </summary>
        public AddAudioCommand(AudioClipContent audioClipContent, List<AddFilterContent> filterContentList,
            Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _filterContentList = filterContentList;
            _isSplit = false;
            _afterExecCmd = afterExecCmd;
            _restoreMedia = false;
            _isPaste = false;
        }

        bool _isPaste; // 添加的命令是否为 复制则粘贴
        /// <summary>
        /// Paste path: the timing is copied from the clip, and int.Parse throws if ClipData.In is
        /// not an integer string. Setting _isPaste makes Add recompute the clip index from the
        /// start time.
        /// </summary>
        public AddAudioCommand(AudioClipContent audioClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _filterContentList = audioClipContent.Effects;
            _isSplit = false;
            _afterExecCmd = afterExecCmd;
            _restoreMedia = false;
            _startTime = audioClipContent.ClipData.BeginTime;
            _in = int.Parse(audioClipContent.ClipData.In);
            _duration = audioClipContent.ClipData.Duration;
            _isPaste = true;
        }

        public override void AfterExecuteCmd()
        {
            // There is nothing to report when no clip was created, for example when AddAudio
            // returned null.
            if (_audioClipContent == null)
            {
                return;
            }

            if (!_restoreMedia)
            {
                // Tag is true after Execute and false after UnExecute, so the receiver can tell an
                // add from its undo.
                var projectOperEntity = new ProjectOperEntity()
                {
                    Status = ProjectOperStatus.MaterialSelectCounter,
                    AudioClipContent = _audioClipContent,
                    Tag = _executeType != "UnExecute", // 是否为重做
                };
                _afterExecCmd?.Invoke(projectOperEntity);
            }

            // The result is stored even when the callback is skipped, so a batching parent can
            // read it through ProjectOper.
            _projectOper = new ProjectOperEntity()
            {
                Status = (_executeType == "UnExecute")
                                ? ProjectOperStatus.AfterUnAddAudio
                                : ProjectOperStatus.AfterAddAudio,
                AudioClipContent = _audioClipContent,
            };

           // In a batch update the final AfterAddAudio or AfterUnAddAudio notification is left to
           // the caller.
           if (!IsBatchUpdate)
           {
                _afterExecCmd?.Invoke(_projectOper);
           }
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";

            var execCommand = new CommandModel();
            Add(execCommand);

            Selection = _audioClipContent;

            return execCommand;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";

            var execCommand = new CommandModel();
            Delete(execCommand);

            Selection = null;

            return execCommand;
        }

        private void Add(CommandModel stCmd)
        {
            using (AudioLogic logic = new AudioLogic())
            {
                if (_audioClipContent == null)
                {
                    // This runs on the first Execute only. AddAudio returns the new clip with its
                    // command; if it returns null or no clip, the clip stays null and no effects
                    // are added.
                    var stRetVal = logic.AddAudio(_startTime, _stMaterial, _in, _duration, _speed, _reverse);

                    if (stRetVal != null && stRetVal.Item1 != null)
                    {
                        _audioClipContent = stRetVal.Item1;
                        stCmd.Combine(stRetVal.Item2);
                    }
                }
                else
                {
                    // The index is recomputed on each add from the stored start time, so it
                    // follows the current timeline rather than the copied clip's old index.
                    if(_isPaste)
                        _audioClipContent.ClipData.Index = logic.GetIndexByStartTime(_startTime);
                    stCmd.Combine(logic.AddAudio(_audioClipContent));
                }

                //添加特效
                if (_audioClipContent != null && _filterContentList != null && _filterContentList.Count > 0)
                {
                    // This runs after the clip is added because the effects attach to
                    // _audioClipContent; the split flag is passed through to AudioLogic unchanged.
                    var stEffectCmd = logic.AddAudioEffects(_audioClipContent, _filterContentList, _isSplit);
                    stCmd.Combine(stEffectCmd);
                }
            }
        }

        private void Delete(CommandModel stCmd)
        {
            if (_audioClipContent == null)
            {
                return;
            }

            using (AudioLogic logic = new AudioLogic())
            {
                stCmd.Combine(logic.DeleteAudio(_audioClipContent));
                // Effects are removed only when a non-empty list was added, which matches the
                // check in Add.
                if (_filterContentList != null && _filterContentList.Count > 0)
                {
                    CommandModel fliterCmd = logic.DeleteAudioEffects(_audioClipContent);
                    stCmd.Combine(fliterCmd);
                }
            }
        }
    }
}

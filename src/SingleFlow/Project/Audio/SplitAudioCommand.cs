/*
 * Splits one audio clip in two at a timeline frame as an undoable command. The constructor works
 * out the cut and builds two children. One shortens the original clip to end at the split and
 * refits its effects. The other adds a second clip holding the rest of the source, with the same
 * effects, speed and direction. Execute runs the trim and then the add, and UnExecute runs them in
 * reverse. Selection is the added clip after Execute and the original clip after UnExecute.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Infrastructure.Helpers;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class SplitAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        int _splitTime;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;

        AddAudioCommand _audioAddCommand;
        TrimAudioAndEffectCommand _trimAudioAndEffectCommand;
        public AudioClipContent Selection;
        #region Construtors
        public SplitAudioCommand(AudioClipContent audioClipContent, int splitTime, Action<ProjectOperEntity> afterExecCmd)
        {
            this._audioClipContent = audioClipContent;
            this._splitTime = splitTime;
            _afterExecCmd = afterExecCmd;

            InitCommand();
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // Child notifications are sent in the order the children just ran: trim then add after
            // Execute, add then trim after undo.
            if (_executeType=="Execute")
            {
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
                _audioAddCommand?.AfterExecuteCmd();
            }
            else
            {
                _audioAddCommand?.AfterExecuteCmd();
                _trimAudioAndEffectCommand?.AfterExecuteCmd();
            }
            var info = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterAudioSplit,
                AudioClipContent = _audioClipContent,
                SeekTime = _splitTime
            };
            // The split and seek notifications are sent in both directions. They are also sent
            // when the split was refused and no child ran.
            _afterExecCmd?.Invoke(info);


            _afterExecCmd?.Invoke(new ProjectOperEntity
            {
                Status = ProjectOperStatus.UpdateSeekFrame,
                SeekTime = this._splitTime
            });
        }

        public override void AfterCPPCmd(string msg)
        {
            _trimAudioAndEffectCommand?.AfterCPPCmd(msg);
            _audioAddCommand?.AfterCPPCmd(msg);
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();

            if(_trimAudioAndEffectCommand!=null)
            {
                var info = _trimAudioAndEffectCommand.Execute();
                commandModel.Combine(info);
            }

            if(_audioAddCommand!=null)
            {
                var info = _audioAddCommand.Execute();
                commandModel.Combine(info);
                // Selection takes the add command's Selection after that command runs.
                Selection = _audioAddCommand.Selection;
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();

            if (_audioAddCommand != null)
            {
                var info = _audioAddCommand.UnExecute();
                commandModel.Combine(info);
            }

            if (_trimAudioAndEffectCommand != null)
            {
                var info = _trimAudioAndEffectCommand.UnExecute();
                commandModel.Combine(info);
            }
            Selection = _audioClipContent;
            return commandModel;
        }
        #endregion

        #region Privet Method
        private void InitCommand()
        {
            var currenAudioClipData = _audioClipContent;
            if (currenAudioClipData == null)
            {
                return;
            }

            // BlankLength is used as the clip's start on the timeline. The length is Out minus In,
            // passed through TimeConverter.GetFPSLength.
            int currentBeginTime = int.Parse(currenAudioClipData.ClipData.BlankLength);
            int currentIn = int.Parse(currenAudioClipData.ClipData.In);
            int currentLength = TimeConverter.GetFPSLength(int.Parse(currenAudioClipData.ClipData.Out) - currentIn);

            // frontCut is the part of the clip before the split and backCut the part after it. For
            // example, start 100, length 300 and split 180 give frontCut 80 and backCut 220; the
            // new clip then starts at 180 and reads the source from In plus 80.
            int frontCut = _splitTime - currentBeginTime;
            int backCut = currentLength - frontCut;


            // If either part would be shorter than TimeConverter.GetMinFPS, no children are built,
            // so Execute and UnExecute change nothing.
            if (frontCut < TimeConverter.GetMinFPS() || backCut < TimeConverter.GetMinFPS())
            {
                return;
            }
            int newIn = currentIn + frontCut;
            int newStart = currentBeginTime + frontCut;

            // Keeps the left edge and pulls the right edge in by backCut, with isSplit true for
            // the effect refit.
            _trimAudioAndEffectCommand = new TrimAudioAndEffectCommand(currenAudioClipData, 0, -backCut, true, _afterExecCmd);
            // A new list, so the second clip does not share the original's effects list, although
            // the effect objects in it are the same references.
            var effectContentes = new List<AddFilterContent>();
            if (currenAudioClipData.Effects.Any())
            {
                effectContentes.AddRange(currenAudioClipData.Effects);
            }
            double speed = 1;
            bool reverse = false;

            using (AudioLogic logic = new AudioLogic())
            {
                // Speed and direction are read from the original resource so the second part plays
                // the same way as the first.
                reverse = logic.GetIsReverse(currenAudioClipData.ClipData.Resource);
                speed = logic.GetSpeedValue(currenAudioClipData.ClipData.Resource);
            }

            _audioAddCommand = new AddAudioCommand(currenAudioClipData.ClipData.RawModel, newStart, newIn, backCut,speed, reverse, effectContentes,true, _afterExecCmd);
        }
        #endregion
    }
}

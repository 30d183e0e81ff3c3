/*
 * Removes one audio clip and its effects from the project as an undoable command, and restores
 * both on undo. Execute and UnExecute each gather the AudioLogic results into a fresh CommandModel
 * and record which direction ran in _executeType. AfterExecuteCmd reads that flag to choose the
 * notifications it sends through the callback, so it must follow the Execute or UnExecute it
 * reports on.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.ProjectService.Helper;
using SelneTro.ProjectService.TrackOper.Logic.Audio;
using SelneTro.Models.JsonModels;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class DeleteAudioCommand : BaseCommand
    {
        AudioClipContent _audioClipContent;
        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType;
        /// <summary>
        /// Timeline frame where the clip started. It is read once in the constructor, before any
        /// delete, so it still holds the original start after the clip has been removed.
        /// </summary>
        int _seekFrame;
        public int SeekFrame => _seekFrame;

        #region Construtors
        public DeleteAudioCommand(AudioClipContent audioClipContent, Action<ProjectOperEntity> afterExecCmd)
        {
            _audioClipContent = audioClipContent;
            _afterExecCmd = afterExecCmd;
            _seekFrame = _audioClipContent.ClipData.BeginTime;
        }

        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            if (_audioClipContent == null)
            {
                return;
            }
            // In the first notification, Tag is true only after an undo, when the clip has just
            // been added back; after Execute it is false.
            var info = new ProjectOperEntity
            {
                Status = ProjectOperStatus.MaterialSelectCounter,
                AudioClipContent = _audioClipContent,
                Tag = _executeType == "UnExecute",
            };
            _afterExecCmd?.Invoke(info);


            var info2 = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AudioAdd,
                AudioClipContent = _audioClipContent
            };

            // After Execute the second notification reports a delete. After UnExecute, or if
            // neither has run yet, it stays AudioAdd.
            if (_executeType == "Execute")
            {
                info2.Status = ProjectOperStatus.AudioDelete;
            }

            _afterExecCmd?.Invoke(info2);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            Delete(commandModel);
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();
            Add(commandModel);

            return commandModel;
        }
        #endregion

        #region Privet Method
        private void Add(CommandModel stCmd)
        {
            // Adds the clip first and then its stored effects, which is the reverse of the order
            // Delete uses.
            using (AudioLogic audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.AddAudio(_audioClipContent));
                stCmd.Combine(audioLogic.AddAudioEffects(_audioClipContent, _audioClipContent.Effects));
            }
        }

        private void Delete(CommandModel stCmd)
        {
            if (_audioClipContent == null)
            {
                return;
            }

            using (AudioLogic audioLogic = new AudioLogic())
            {
                stCmd.Combine(audioLogic.DeleteAudio(_audioClipContent));
                stCmd.Combine(audioLogic.DeleteAudioEffects(_audioClipContent));
            }
        }
        #endregion
    }
}

/*
 * Adds a batch of audio clips back to the project as one undoable command by wrapping each clip in
 * its own AddAudioCommand. Execute runs the children in list order and UnExecute runs them in
 * reverse order, merging their results into one CommandModel. AfterExecuteCmd replays each child's
 * notification in the order the last run used. It also gathers the children's ProjectOper values
 * into ProjectOpers, which callers read after it returns.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Audio
{
    internal class RestoreAudioCommand : BaseCommand
    {
        string _executeType;
        Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// One child per input clip, in input order.
        /// </summary>
        List<AddAudioCommand> _CommandList;

        List<ProjectOperEntity> _projectOpers;
        public List<ProjectOperEntity> ProjectOpers { get => _projectOpers; }

        #region Construtors
        public RestoreAudioCommand(IList<AudioClipContent> audioClipContentList, Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {

            _afterExecCmd = afterExecCmd;
            this.IsBatchUpdate = isBatchUpdate;
            InitData(audioClipContentList);
        }
        #endregion

        #region Override Method
        public override void AfterExecuteCmd()
        {
            // The list is rebuilt on every call, so it only describes the most recent Execute or
            // UnExecute.
            _projectOpers.Clear();
            if (_executeType == "Execute")
            {
                foreach (var command in _CommandList)
                {
                    command.AfterExecuteCmd();
                    _projectOpers.Add(command.ProjectOper);
                }
            }
            else
            {
                for (int i = _CommandList.Count - 1; i >= 0; i--)
                {
                    var command = _CommandList[i];
                    command.AfterExecuteCmd();
                    _projectOpers.Add(command.ProjectOper);
                }
            }

        }

        public override void AfterCPPCmd(string msg)
        {
            // Forwarded in list order, whichever direction ran last.
            foreach (var command in _CommandList)
            {
                command.AfterCPPCmd(msg);
            }
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var commandModel = new CommandModel();
            foreach (var command in _CommandList)
            {
                commandModel.Combine(command.Execute());
            }
            return commandModel;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var commandModel = new CommandModel();
            for (int i = _CommandList.Count - 1; i >= 0; i--)
            {
                var command = _CommandList[i];
                commandModel.Combine(command.UnExecute());
            }
            return commandModel;
        }
        #endregion

        #region Privet Method

        /// <summary>
        /// A null or empty list leaves no children, so Execute and UnExecute return an empty
        /// CommandModel.
        /// </summary>
        private void InitData(IList<AudioClipContent> audioClipContentList)
        {
            _projectOpers = new List<ProjectOperEntity>();
            _CommandList = new List<AddAudioCommand>();
            if (audioClipContentList != null && audioClipContentList.Any())
            {
                foreach (var audioClipContent in audioClipContentList)
                {
                    // Each clip's timeline span is rebuilt from its stored fields before its child
                    // command is made. For example, In 10, Out 110 and BlankLength 50 give
                    // BeginTime 50 and EndTime 150. This changes the passed clip objects in place.
                    var lenght = int.Parse(audioClipContent.ClipData.Out) - int.Parse(audioClipContent.ClipData.In);
                    audioClipContent.ClipData.BeginTime = int.Parse(audioClipContent.ClipData.BlankLength);
                    audioClipContent.ClipData.EndTime = audioClipContent.ClipData.BeginTime + lenght;
                    var addAudioCommond = new AddAudioCommand(audioClipContent, audioClipContent.Effects, _afterExecCmd);
                    // Each child uses this command's batch flag.
                    addAudioCommond.IsBatchUpdate = this.IsBatchUpdate;
                    _CommandList.Add(addAudioCommond);
                }
            }
        }
        #endregion
    }
}

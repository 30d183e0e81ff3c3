/*
 * Applies or reverts a text clip's edited properties. Execute writes the target properties' HTML
 * and full-screen HTML to temp cache files named by clip ID, then combines a delete and a re-add
 * of the same clip into one command model. UnExecute does the same with the source properties.
 * AfterExecuteCmd refreshes the project and reports the result through the callback. On the first
 * run it attaches the target properties as the tag; on every later run it also requests a
 * seek-frame update and reselects the clip.
 */
using SelneTro.LogFactory;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Common.Utls;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using System;
using System.IO;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class EditTextCommand : BaseCommand
    {
        private AddClipContent _clipContent = null;
        /// <summary>
        /// True until the first AfterExecuteCmd ends, which separates the initial edit from later
        /// undo or redo replays.
        /// </summary>
        private bool _firstExecute = true;

        /// <summary>
        /// Properties before the edit; UnExecute writes these back.
        /// </summary>
        private TextEditPropertiesModel _srcEditProperties;
        /// <summary>
        /// Properties after the edit; Execute writes these.
        /// </summary>
        private TextEditPropertiesModel _desEditProperties;

        Action<ProjectOperEntity> _afterExecCmd;
        string _executeType = null;
        /// <summary>
        /// One selection object reused across runs; SetSelection clears and refills it each time.
        /// </summary>
        SelectionEneity _selectionEneity;
        int _seekTime = 0;

        public EditTextCommand(AddClipContent clipContent, TextEditPropertiesModel srcEditProperties, TextEditPropertiesModel desEditProperties, Action<ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            this._afterExecCmd = afterExecCmd;
            _selectionEneity = new SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            RefreshProject();
            // The seek position is read from the clip's begin time after the refresh.
            _seekTime = _clipContent.BeginTime;
            ProjectOperEntity projectOper = new ProjectOperEntity
            {
                Status = ProjectOperStatus.AfterEditText,
                ClipContent = this._clipContent,
                SeekTime = _seekTime
            };

            // Only the first report carries the edited properties as its tag; replays send the
            // status without them.
            if (_firstExecute)
            {
                projectOper.Tag = this._desEditProperties;
            }
            this._afterExecCmd?.Invoke(projectOper);
            // The extra seek-frame update and the reselection run only on replays, after the main
            // AfterEditText report.
            if (!_firstExecute)
                this._afterExecCmd?.Invoke(new ProjectOperEntity
                {
                    Status = ProjectOperStatus.UpdateSeekFrame,
                    SeekTime = _seekTime
                });
            if (!_firstExecute)
                this.SetSelection();
            // Cleared last, so every callback in the first run still sees the first-run branch.
            _firstExecute = false;
        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            CommandModel stCmd = new CommandModel();
            this.EditText(this._desEditProperties, stCmd);
            return stCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommandModel stCmd = new CommandModel();
            this.EditText(this._srcEditProperties, stCmd);
            return stCmd;
        }

        private void EditText(TextEditPropertiesModel textEditModel, CommandModel stCmd)
        {
            // The files are written before the delete and re-add are built. A failed write is only
            // logged, and the delete and add are still combined.
            SaveTextContent(this._clipContent.ID, textEditModel);
            using (TextLogic logic = new TextLogic())
            {
                // The clip is removed and added back from the same content object rather than
                // altered in place, so the delete must come first.
                stCmd.Combine(logic.DeleteClip(this._clipContent));
                stCmd.Combine(logic.AddClip(this._clipContent));
            }
        }

        //temp file path
        private void SaveTextContent(string clipID, TextEditPropertiesModel model)
        {
            // Two files per clip in the temp cache, "<id>.HTML" and "<id>_fullscreen.HTML"; each
            // run overwrites both.
            string htmlPath = Path.Combine(PathUtils.TempFilesCachPath, clipID + ".HTML");
            string fullScreenHtmlPath = Path.Combine(PathUtils.TempFilesCachPath, clipID + "_fullscreen.HTML");
            try
            {
                File.WriteAllText(htmlPath, model.HtmlContent);
                File.WriteAllText(fullScreenHtmlPath, model.FullScreenHtmlContent);
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.Error, "execute(" + clipID + ") edit text property save file fail.", ex);
            }
        }

        /// <summary>
        /// add selection to text animation
        /// </summary>
        private void SetSelection()
        {
            // Clearing first leaves this text clip as the only selected item.
            _selectionEneity.Clear();
            _selectionEneity.TextAnimationClips.Add(_clipContent);

            this._afterExecCmd?.Invoke(new ProjectOperEntity { Status = ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

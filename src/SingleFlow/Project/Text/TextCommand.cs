/*
 * Undoable text clip commands: AddTextCommand puts a caption clip on the timeline and
 * DeleteTextCommand removes one, each going through TextLogic to add or delete the clip. Both keep
 * the clip's two HTML files, normal and fullscreen, in the temp cache named after the clip ID.
 * These are copied from the material's URLs or, for a pasted clip, from the source clip's cached
 * files. AfterExecuteCmd reports the outcome as a ProjectOperEntity whose status flips between
 * TextAdd and TextDelete according to whether Execute or UnExecute ran last, with the play HTML
 * path as Tag.
 */
using System;
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.Communication;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Text;
using System.IO;

namespace SelneTro.Bridge.SingleFlow.Project.Text
{
    class AddTextCommand : BaseCommand
    {
        AddClipContent _clipContent;
        AddClipContent _sourceClipContent;
        MaterialModel _materialModel;
        int _startTime;
        int _duration;
        int _level;
        /// <summary>
        /// Holds "Execute" or "UnExecute" from the last run, and AfterExecuteCmd reads it to choose
        /// the status. Before any run it is null, which reports TextAdd.
        /// </summary>
        string _executeType;
        string _htmlFile;
        private Action<ProjectOperEntity> _afterExecCmd;
        private int _seekFrame;
        public AddClipContent Selection;
        public int SeekFrame => _seekFrame;

        private ProjectOperEntity _projectOper;
        public ProjectOperEntity ProjectOper => _projectOper;
		public AddTextCommand(MaterialModel stMaterial, int startTime, int duration, int level
		, Action<ProjectOperEntity> afterExecCmd = null)
		{
			_materialModel = stMaterial;
			_startTime = startTime;
			_duration = duration;
			_level = level;
			_afterExecCmd = afterExecCmd;
		}

		/// <summary>
		/// Paste form: the given clip serves only as the source of material, track level and cached
		/// HTML; a fresh clip is created on Execute.
		/// </summary>
		public AddTextCommand(AddClipContent clipContent, int startTime, int duration
          , Action<ProjectOperEntity> afterExecCmd = null)
		{
			_sourceClipContent = clipContent;
			_materialModel = clipContent.RawModel;
			_startTime = startTime;
			_duration = duration;
			_level = _sourceClipContent.GetTrackLevel();
			_afterExecCmd = afterExecCmd;
		}

		/// <summary>
		/// Same as the paste form, but the explicit level replaces the source clip's own track
		/// level.
		/// </summary>
		public AddTextCommand(AddClipContent clipContent, int startTime, int duration, int level
			, Action<ProjectOperEntity> afterExecCmd = null) : this(clipContent, startTime, duration, afterExecCmd)
		{
			_level = level;
		}

		/// <summary>
		/// Restore form: the clip already exists as data, so Execute re-adds it through Recovery
		/// and creates no HTML.
		/// </summary>
		public AddTextCommand(AddClipContent clipContent, Action<ProjectOperEntity> afterExecCmd = null)
		{
			_clipContent = clipContent;
			_materialModel = _clipContent.RawModel;
			_startTime = _clipContent.BeginTime;
			_duration = _clipContent.Duration;
			_level = _clipContent.GetTrackLevel();
			_afterExecCmd = afterExecCmd;
		}

		public override void AfterExecuteCmd()
		{
			_projectOper = new ProjectOperEntity
			{
				Status = ProjectOperStatus.TextAdd,
				ClipContent = _clipContent,
				Tag = _htmlFile
			};
			if (_executeType == "UnExecute")
			{
				_projectOper.Status = ProjectOperStatus.TextDelete;
			}

			// IsBatchUpdate suppresses only the callback; _projectOper is still built, so a caller
			// can read it through ProjectOper.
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
			CommandModel stCmd = new CommandModel();
			// The first run creates the clip and stores it in _clipContent. A redo after UnExecute
			// therefore takes the Recovery branch and re-adds that same clip object instead of
			// creating another, keeping the HTML from the first run.
			if (_clipContent == null)
			{
				Add(stCmd);
				// Must follow Add, which fills _clipContent with the new clip whose ID names the
				// HTML files.
				CreateHtml(_clipContent);
			}
			else
			{
				Recovery(stCmd);
			}

			Selection = _clipContent;
			return stCmd;
		}

		public override CommandModel UnExecute()
		{
			_executeType = "UnExecute";
			CommandModel stCmd = new CommandModel();
			Delete(stCmd);
			Selection = null;
			return stCmd;
		}

		private void Add(CommandModel stCmd)
		{
			using (TextLogic logic = new TextLogic())
			{
				var clipInfo = logic.AddClipByMaterial(_materialModel, _startTime, _duration,
					_level);
				stCmd.Combine(clipInfo.Item2);
				_clipContent = clipInfo.Item1;
				// The seek frame is taken from the clip returned by TextLogic, not from
				// _startTime.
				_seekFrame = _clipContent.BeginTime;
			}
		}

		private void Delete(CommandModel stCmd)
		{
			using (TextLogic logic = new TextLogic())
			{
				CommandModel stCmd2 = logic.DeleteClip(_clipContent);
				stCmd.Combine(stCmd2);
			}
		}

		private void Recovery(CommandModel in_stCmd)
		{
			using (TextLogic logic = new TextLogic())
			{
				CommandModel stCmd2 = logic.AddClip(_clipContent);
				in_stCmd.Combine(stCmd2);
			}
		}

		private void CreateHtml(AddClipContent in_stClipContent)
		{
			// html文本路径
			string strHtmlFile =Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}.HTML");
			//全屏html路径
			string fullscreenHtmlFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}_fullscreen.HTML");
			string copyFile = strHtmlFile;
			// Copying happens only when either cached file is missing. If both exist, they are
			// reused as they are and only the play file path is recorded.
			if (!File.Exists(strHtmlFile) 
				|| !File.Exists(fullscreenHtmlFile))
			{
				copyFile = CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
			}

			_htmlFile = copyFile;
		}

		private string CopyFile(MaterialModel materialModel, string clipID)
		{
			string filePath = string.Empty;
			// Without a source clip, the HTML comes from the material's PlayUrl and FullScreenUrl.
			// For a paste, it is copied from the source clip's cached files, so the copy starts
			// from that clip's cached content.
			if (_sourceClipContent == null)
			{
				//复制html
				filePath = CopyHtml(materialModel, clipID);
			}
			else
			{
				filePath = CopyHtml(_sourceClipContent, clipID);
			}

			return filePath;
		}

		private string CopyHtml(MaterialModel model, string filterId)
		{
			if (!Directory.Exists(PathUtils.TempFilesCachPath))
			{
				Directory.CreateDirectory(PathUtils.TempFilesCachPath);
			}

			//创建html
			return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);
		}

		private string CopyHtml(AddClipContent clipContent, string id)
		{
			string playFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}.HTML");
			string fullscreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}_fullscreen.HTML");
			return CopyHtmlFile(playFile, fullscreenFile, id);
		}

		/// <summary>
		/// Returns the destination play path even when nothing was copied because the source file
		/// is absent; the fullscreen path is never returned.
		/// </summary>
		private string CopyHtmlFile(string srcPlayFile, string srcFullScreenFile, string id)
		{
			var playFile = Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML");
			var fullscreenFile = Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML");

			CopyFile(srcPlayFile, playFile);
			CopyFile(srcFullScreenFile, fullscreenFile);

			return playFile;
		}

		/// <summary>
		/// Missing sources are skipped without error, and existing destinations are overwritten.
		/// </summary>
		private void CopyFile(string srcFile, string desFile)
		{
			if (File.Exists(srcFile))
			{
				File.Copy(srcFile, desFile, true);
			}
		}
	}

	/// <summary>
	/// Deletion counterpart of AddTextCommand: Execute removes the clip, and UnExecute re-adds the
	/// same clip and then ensures its HTML files from the material's URLs.
	/// </summary>
	class DeleteTextCommand : BaseCommand
	{
		AddClipContent _clipContent;
		Action<ProjectOperEntity> _afterExecCmd;
		string _executeType;
		string _htmlFile;
        private int _seekFrame;
        public int SeekFrame => _seekFrame;

        public DeleteTextCommand(AddClipContent clipContent,
            Action<ProjectOperEntity> afterExecCmd = null)
		{
			_clipContent = clipContent;
			_afterExecCmd = afterExecCmd;
            _seekFrame = clipContent.BeginTime;
        }

		public override void AfterExecuteCmd()
		{
			ProjectOperEntity projectOper = new ProjectOperEntity
			{
				Status = ProjectOperStatus.TextDelete,
				ClipContent = _clipContent,
				Tag = _htmlFile
			};
			if (_executeType == "UnExecute")
			{
				projectOper.Status = ProjectOperStatus.TextAdd;
			}
			// Unlike AddTextCommand, IsBatchUpdate is not consulted here, so the callback runs
			// whenever one is set.
			_afterExecCmd?.Invoke(projectOper);
		}

		public override void AfterCPPCmd(string msg)
		{
		}

		public override CommandModel Execute()
		{
			_executeType = "Execute";
			CommandModel stCmd = new CommandModel();
			Delete(stCmd);
			return stCmd;
		}

		public override CommandModel UnExecute()
		{
			_executeType = "UnExecute";
			CommandModel stCmd = new CommandModel();
			Recovery(stCmd);
			// HTML is ensured only on undo, after the clip is restored. Both cached files are
			// reused if present; otherwise they are copied from the material's URLs.
			CreateHtml(_clipContent);
			return stCmd;
		}

		private void Delete(CommandModel in_stCmd)
		{
			using (TextLogic logic = new TextLogic())
			{
				CommandModel stCmd2 = logic.DeleteClip(_clipContent);
				in_stCmd.Combine(stCmd2);
			}
		}

		private void Recovery(CommandModel in_stCmd)
		{
			using (TextLogic logic = new TextLogic())
			{
				CommandModel stCmd2 = logic.AddClip(_clipContent);
				in_stCmd.Combine(stCmd2);
			}
		}

		private void CreateHtml(AddClipContent in_stClipContent)
		{
			// html文本路径
			string strHtmlFile =Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}.HTML");
			//全屏html路径
			string fullScreenHtmlFile = Path.Combine(PathUtils.TempFilesCachPath, $"{in_stClipContent.ID}_fullscreen.HTML");
			string copyFile = strHtmlFile;
			if (!File.Exists(strHtmlFile) || !File.Exists(fullScreenHtmlFile))
			{
				copyFile = CopyFile(in_stClipContent.RawModel, in_stClipContent.ID);
			}

			_htmlFile = copyFile;
		}

		private string CopyFile(MaterialModel materialModel, string clipID)
		{
			return CopyHtml(materialModel, clipID);
		}

		private string CopyHtml(MaterialModel model, string filterId)
		{
			if (!Directory.Exists(PathUtils.TempFilesCachPath))
			{
				Directory.CreateDirectory(PathUtils.TempFilesCachPath);
			}

			//创建html
			return CopyHtmlFile(model.PlayUrl, model.FullScreenUrl, filterId);
		}

		private string CopyHtml(AddClipContent clipContent, string id)
		{
			var playFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}.HTML");
			var fullscreenFile = Path.Combine(PathUtils.TempFilesCachPath, $"{clipContent.ID}_fullscreen.HTML");
			return CopyHtmlFile(playFile, fullscreenFile, id);
		}

		private string CopyHtmlFile(string srcPlayFile, string srcFullScreenFile, string id)
		{
			var playFile = Path.Combine(PathUtils.TempFilesCachPath, id + ".HTML");
			var fullscreenFile = Path.Combine(PathUtils.TempFilesCachPath, id + "_fullscreen.HTML");

			CopyFile(srcPlayFile, playFile);
			CopyFile(srcFullScreenFile, fullscreenFile);

			return playFile;
		}

		private void CopyFile(string srcFile, string desFile)
		{
			if (File.Exists(srcFile))
			{
				File.Copy(srcFile, desFile, true);
			}
		}
	}
}

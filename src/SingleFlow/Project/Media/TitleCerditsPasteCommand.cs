/*
 * Pastes a list of title or credits clips into consecutive track positions from a start index,
 * with one TitleCerditsAddCommand per clip. At construction each clip gets a new ID, its cached
 * HTML files are copied under that ID, and the clip's ID and Index are overwritten in place.
 * Execute, UnExecute and the after-hooks pass through to the child commands in list order and
 * merge their command models. Selection and seek frame come from the last child.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 片头片尾粘贴命令
    /// </summary>
    internal class TitleCerditsPasteCommand : BaseCommand
    {
        /// <summary>
        /// Takes the last pasted clip, which sits furthest along the track.
        /// </summary>
        public AddClipContent SelectClipContent { get { return _commands.LastOrDefault().Selection; } }
        public int SeekFrame { get { return _commands.LastOrDefault().SeekFrame; } }

        private readonly List<AddClipContent> _titleCerdits;
        private readonly Action<ProjectOperEntity> _afterExecCmd;

        private readonly List<TitleCerditsAddCommand> _commands;

        private int _index;

        public TitleCerditsPasteCommand(List<AddClipContent> titleCerdits, int index, Action<ProjectOperEntity> afterExecCmd)
        {
            _titleCerdits = titleCerdits;
            _index = index;
            _afterExecCmd = afterExecCmd;

            _commands = new List<TitleCerditsAddCommand>();
            InitCommands();

        }

        #region 公共方法
        public override void AfterCPPCmd(string msg)
        {
            foreach (var cmd in _commands)
            {
                cmd.AfterCPPCmd(msg);
            }
        }
        public override void AfterExecuteCmd()
        {
            foreach (var cmd in _commands)
            {
                cmd.AfterExecuteCmd();
            }
        }

        public override CommandModel Execute()
        {
            var rtnCmd = new CommandModel();
            foreach (var cmd in _commands)
            {
                var retCmd = cmd.Execute();
                if (retCmd != null)
                {
                    rtnCmd.Combine(retCmd);
                }
            }
            return rtnCmd;
        }

        public override CommandModel UnExecute()
        {
            var rtnCmd = new CommandModel();
            foreach (var cmd in _commands)
            {
                var retCmd = cmd.UnExecute();
                if (retCmd != null)
                {
                    rtnCmd.Combine(retCmd);
                }
            }
            return rtnCmd;
        }
        #endregion

        private void InitCommands()
        {
            // Clip i of the list gets index _index + i; for example, three clips pasted at 4 land
            // at 4, 5 and 6.
            var index = _index;
            foreach (var item in _titleCerdits)
            {
                // 生成新ID,复制一份旧的html文件
                var id = "".GetGUID();
                // Copies before the ID is replaced, because the source files are named after the
                // old ID.
                CopyHtml(item.ID, id);

                // These assignments change the caller's AddClipContent objects themselves.
                item.ID = id;
                item.Index = index;

                var medisAddCommand = new TitleCerditsAddCommand(item, index, _afterExecCmd);

                _commands.Add(medisAddCommand);
                index++;
            }

        }
        /// <summary>
        /// Copies the clip's page and its full-screen page inside the temp cache folder, creating
        /// the folder first if needed. A source file that does not exist is skipped, and File.Copy
        /// throws if the destination already exists.
        /// </summary>
        private void CopyHtml(string srcClipId, string desClipId)
        {
            if (!Directory.Exists(PathUtils.TempFilesCachPath))
            {
                Directory.CreateDirectory(PathUtils.TempFilesCachPath);
            }
            var srcPath = Path.Combine(PathUtils.TempFilesCachPath, srcClipId + ".HTML");
            var desPath = Path.Combine(PathUtils.TempFilesCachPath, desClipId + ".HTML");
            if (File.Exists(srcPath))
            {
                File.Copy(srcPath, desPath);
            }

            var fullSrcPath = Path.Combine(PathUtils.TempFilesCachPath, srcClipId + "_fullscreen.HTML");
            var fullDesPath = Path.Combine(PathUtils.TempFilesCachPath, desClipId + "_fullscreen.HTML");
            if (File.Exists(fullSrcPath))
            {
                File.Copy(fullSrcPath, fullDesPath);
            }
        }
    }
}

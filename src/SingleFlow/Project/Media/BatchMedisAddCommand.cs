/*
 * Groups the insertion of several video clips and an optional closing-credits text item into one
 * undoable step. The constructor works out the insert positions once and builds the child
 * commands: one MedisAddCommand per Video material at consecutive indexes, a
 * TitleCerditsAddCommand for the first material with a TextType, and a DeleteTransitionCommand
 * when a transition sits just before the insert point. Execute runs the transition removal, the
 * clips in order, the text animations and then the credits. UnExecute undoes the credits, then the
 * clips in reverse, then the transition removal. Both finish by re-indexing transitions and
 * refreshing all video transitions. AfterExecuteCmd replays the children's callbacks in the order
 * that matches whichever of the two ran last.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.DependencyInjection;
using SelneTro.Models;
using SelneTro.Models.JsonModels;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Track;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 批量素材添加Command
    /// </summary>
    internal class BatchMedisAddCommand : BaseCommand
    {
        /// <summary>
        /// 添加素材
        /// </summary>
        private List<MedisAddCommand> _lstMediaCommand;
        /// <summary>
        /// 片尾字幕添加
        /// </summary>
        private TitleCerditsAddCommand _titleCerditsAddCommand;
        /// <summary>
        /// 素材信息
        /// </summary>
        private List<MaterialModel> _lstMaterial;
        /// <summary>
        /// 插入素材索引Index
        /// </summary>
        private int _index;
        /// <summary>
        /// 片尾字幕插入素材索引Index
        /// </summary>
        private int _indexTitleCerdits;
        /// <summary>
        /// 操作后执行方法
        /// </summary>
        Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// 执行方法Execute== Execute;UnExecute== UnExecute
        /// </summary>
        private string _executeType;
        /// <summary>
        /// 播放头跳转时间
        /// </summary>
        private int _seekFrame;
        /// <summary>
        /// 播放头跳转时间
        /// </summary>
        public int SeekFrame
        {
            // Set by Execute and UnExecute; it stays 0 until one of them has run.
            get { return this._seekFrame; }
        }
        /// <summary>
        /// 转场
        /// </summary>
        private AddTransitionContent _transitionContent;
        /// <summary>
        /// 删除转场Command
        /// </summary>
        private DeleteTransitionCommand _deleteTransitionCommand;
        /// <summary>
        /// 添加的素材
        /// </summary>
        public List<AddClipContent> AddClips = new List<AddClipContent>();
        /// <summary>
        /// 动画效果Command
        /// </summary>
        private List<BaseCommand> _lstTextAnimationCommands;
        /// <summary>
        /// Media开始时间
        /// </summary>
        private int _beginTime;
        /// <summary>
        /// Media开始时间
        /// </summary>
        public int BeginTime
        {
            get { return this._beginTime; }
        }
        /// <summary>
        /// 持续时间
        /// </summary>
        public int Duration
        {
            get
            {
                // Total length in frames across all clip commands, plus the credits item when
                // present. For example, clips of 100 and 50 frames with a 30-frame credit give
                // 180.
                var total = _lstMediaCommand.Sum(t => t.Duration);
                if (_titleCerditsAddCommand != null)
                {
                    total += _titleCerditsAddCommand.Duration;
                }

                return total;
            }

        }
        /// <summary>
        /// 构造Command
        /// </summary>
        /// <param name="lstMaterial"></param>
        /// <param name="iIndex"></param>
        /// <param name="indexTitleCerdits"></param>
        /// <param name="afterExecCmd">命令执行后方法</param>
        public BatchMedisAddCommand(List<MaterialModel> lstMaterial, int iIndex, int indexTitleCerdits, Action<ProjectOperEntity> afterExecCmd)
        {
            this._lstMaterial = lstMaterial;
            this._index = iIndex;
            this._indexTitleCerdits = indexTitleCerdits;
            this._afterExecCmd = afterExecCmd;
            // All child commands and positions are fixed here, so a later Execute or UnExecute
            // replays the same plan.
            InitCommand();
        }
        /// <summary>
        /// 执行命令后执行方法
        /// </summary>
        public override void AfterExecuteCmd()
        {
            // RefreshProject runs before any child callback, so each child sees the project state
            // after the whole batch has applied.
            RefreshProject();

            // The callback order mirrors the execution order: forward after Execute, and after
            // UnExecute credits first, clips last to first, then the transition.
            if (_executeType == "Execute")
            {
                _deleteTransitionCommand?.AfterExecuteCmd();
                foreach (var item in _lstMediaCommand)
                {
                    item.AfterExecuteCmd();
                }
                _titleCerditsAddCommand?.AfterExecuteCmd();               
            }
            else
            {
                // After UnExecute the order is reversed, matching the reverse order in which the
                // children were undone.
                _titleCerditsAddCommand?.AfterExecuteCmd();
                for (int i = this._lstMediaCommand.Count-1; i >= 0;i--)
                {
                    _lstMediaCommand[i].AfterExecuteCmd();
                }
                _deleteTransitionCommand?.AfterExecuteCmd();
            }

            // Text animation callbacks run last in both directions.
            foreach (var item in _lstTextAnimationCommands)
            {
                item.AfterExecuteCmd();
            }
        }
        /// <summary>
        /// Cpp通知，执行成功的相关方法
        /// </summary>
        /// <param name="msg"></param>
        public override void AfterCPPCmd(string msg)
        {
            // The notice is passed to the children in forward order whatever the last operation
            // was.
            _deleteTransitionCommand?.AfterCPPCmd(msg);

            foreach (var item in _lstMediaCommand)
            {
                item.AfterCPPCmd(msg);
            }
            _titleCerditsAddCommand?.AfterCPPCmd(msg);
        }
        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel Execute()
        {
            // Recorded so that AfterExecuteCmd can pick the callback order.
            _executeType = "Execute";
            // AddClips is rebuilt on every run, so it holds only the clips selected by this
            // execution.
            ClearSelection();
            CommandModel commandModel = new CommandModel();
            // The transition in front of the insert point is removed before any clip is inserted
            // at that position.
            if (_deleteTransitionCommand != null)
            {
                var cmResult = _deleteTransitionCommand.Execute();
                commandModel.Combine(cmResult);
            }
            for (var i = 0; i < this._lstMediaCommand.Count; i++)
            {
                var item = _lstMediaCommand[i];
                var cmResult = item.Execute();
                commandModel.Combine(cmResult);
                if (i == 0)
                {
                    _seekFrame = item.SeekFrame;
                }
                // Each clip command sets Selection to its added clip on Execute, so AddClips
                // collects the newly inserted clips in order.
                if (item.Selection != null)
                {
                    AddClips.Add(item.Selection);
                }
            }
            foreach (var item in _lstTextAnimationCommands)
            {
                var cmResult = item.Execute();
                commandModel.Combine(cmResult);
            }
            if (_titleCerditsAddCommand != null)
            {
                var cmResult = _titleCerditsAddCommand.Execute();
                commandModel.Combine(cmResult);
                // With credits present, the playhead goes to the credits item rather than to the
                // first clip.
                _seekFrame = _titleCerditsAddCommand.SeekFrame;
                if (_titleCerditsAddCommand.Selection != null)
                {
                    AddClips.Add(_titleCerditsAddCommand.Selection);
                }
            }
            // Runs after all inserts, so stored transition indexes match the shifted clip
            // positions before all transitions are recomputed.
            UpdateTransitionRelationIndex();
            
            // The transition refresh result is merged last, so it follows the child results in the
            // combined command.
            commandModel.Combine(this.UpdateAllVideoTransition());
            return commandModel;
        }
        /// <summary>
        /// 撤销执行
        /// </summary>
        /// <returns></returns>
        public override CommandModel UnExecute()
        {
            // From here on AfterExecuteCmd takes the reverse callback order.
            _executeType = "UnExecute";
            ClearSelection();
            CommandModel commandModel = new CommandModel();
            // The credits item was added last, so it is removed first so that clip indexes stay
            // consistent while each later item is taken out.
            if (_titleCerditsAddCommand != null)
            {
                var cmResult = _titleCerditsAddCommand.UnExecute();
                commandModel.Combine(cmResult);
                // This value is only temporary: the clip loop below overwrites _seekFrame when it
                // reaches index 0.
                _seekFrame = _titleCerditsAddCommand.SeekFrame;
                if (_titleCerditsAddCommand.Selection != null)
                {
                    AddClips.Add(_titleCerditsAddCommand.Selection);
                }
            }
            // Clips are removed last to first, so the indexes of the clips still to be removed do
            // not shift.
            for (var i = this._lstMediaCommand.Count - 1; i >= 0; i--)
            {
                var item = _lstMediaCommand[i];
                var cmResult = item.UnExecute();
                commandModel.Combine(cmResult);
                // i == 0 is the last pass of this reverse loop, so the first clip's pre-add begin
                // time becomes the final seek frame.
                if (i == 0)
                {
                    _seekFrame = item.SeekFrame;
                }
                if (item.Selection != null)
                {
                    AddClips.Add(item.Selection);
                }
            }
            // The transition that Execute deleted is restored only after every inserted clip is
            // gone.
            if (_deleteTransitionCommand != null)
            {
                var cmResult = _deleteTransitionCommand.UnExecute();
                commandModel.Combine(cmResult);
            }

            // Unlike Execute, the text animations are undone after the transition re-indexing.
            UpdateTransitionRelationIndex();
            foreach (var item in _lstTextAnimationCommands)
            {
                var cmResult = item.UnExecute();
                commandModel.Combine(cmResult);
            }
            // The result of recomputing all video transitions is merged last, after the child
            // results.
            commandModel.Combine(this.UpdateAllVideoTransition());
            return commandModel;
        }
        /// <summary>
        /// 初始化Command
        /// </summary>
        private void InitCommand()
        {
            _lstMediaCommand = new List<MedisAddCommand>();
            _lstTextAnimationCommands = new List<BaseCommand>();
            // The order matters: InitMaterial and InitTitleCerdits may change _index, and
            // InitTransitionCommand and FindBeginTime both read the final value.
            InitMaterial();
            InitTitleCerdits();
            InitTransitionCommand();
            FindBeginTime();
        }
        /// <summary>
        /// 初始化字幕和素材添加Command
        /// </summary>
        private void InitMaterial()
        {
            int indexMaterial;
            using (var logicMedia = new MediaLogic())
            {
                // The caller's index is normalised once, and the clip indexes are counted up from
                // it. For example, a validated index of 3 with two videos gives clip indexes 3 and
                // 4.
                this._index = logicMedia.ValidMediaIndex(this._index);
            }

            indexMaterial = this._index;
            // Only Video materials become clips (credits are added below). An empty match yields no clip
            // commands, and the first-clip seek is never set.
            foreach (var item in _lstMaterial.Where(data =>data._Type == MaterialType.Video).ToList())
            {
                _lstMediaCommand.Add(new MedisAddCommand(_afterExecCmd, item, indexMaterial));
                indexMaterial++;
            }
        }
        /// <summary>
        /// 初始化片尾字幕添加
        /// </summary>
        private void InitTitleCerdits()
        {
            // Only the first material with a non-empty TextType becomes a credits item. Any others
            // are ignored.
            var material = _lstMaterial.Where(data => !string.IsNullOrEmpty(data.TextType)).ToList().FirstOrDefault();
            if (material != null)
            {

                int indexTitleCerdits;
                using (var logicMedia = new MediaLogic())
                {
                    this._index = logicMedia.ValidMediaIndex(this._indexTitleCerdits);
                }

                // Whatever _index held, it ends up as the validated credits index, so the later
                // transition lookup and begin time use this index when credits exist.
                this._indexTitleCerdits = this._index;
                indexTitleCerdits = this._index;
                _titleCerditsAddCommand = new TitleCerditsAddCommand(material, indexTitleCerdits, _afterExecCmd);

            }
        }
        /// <summary>
        /// 初始化转场Command
        /// </summary>
        private void InitTransitionCommand()
        {
            // At index 0 there is no preceding clip, so no transition is looked up and none is
            // deleted.
            if (_index > 0)
            {

                using (var logicTransition = new TransitionLogic())
                {
                    // The transition stored at the clip before the insert point is the one
                    // removed. For example, an _index of 5 looks up the transition at index 4.
                    this._transitionContent = logicTransition.FindTransitionByMediaIndex(this._index - 1);
                }
            }
            if (_transitionContent != null)
            {
                _deleteTransitionCommand = new DeleteTransitionCommand(_transitionContent, this._afterExecCmd);
            }
        }
        /// <summary>
        /// 查找开始时间
        /// </summary>
        private void FindBeginTime()
        {
            AddClipContent addClipContent;
            using (var logicMedia = new MediaLogic())
            {
                // An existing clip at the insert position gives the batch's start time, because
                // the new clips take its place.
                addClipContent = logicMedia.FindByIndex(this._index);
            }

            if (addClipContent == null)
            {
                using (var logicTrack = new TrackLogic())
                {
                    // With no clip at that position the batch is appended, so it starts one frame
                    // after the last occupied frame, leaving out placeholders.
                    this._beginTime = logicTrack.GetMaxTimeWhitoutPlaceholder() + 1;
                }
            }
            else
            {
                this._beginTime = addClipContent.BeginTime;
            }
        }
        /// <summary>
        /// 更新轨道Json中的index
        /// </summary>
        private void UpdateTransitionRelationIndex()
        {
            using (var logic = new TrackLogic())
            {
                logic.UpdateTransitionRelationIndex();
            }
        }
        /// <summary>
        /// 更新全部Transition
        /// </summary>
        private CommandModel UpdateAllVideoTransition()
        {
            using (TransitionLogic logicTransition = new TransitionLogic())
            {
                return logicTransition.UpdateAllVideoTransition();
            }
        }
        /// <summary>
        /// 清空选择
        /// </summary>
        private void ClearSelection()
        {
            // Called at the start of Execute and UnExecute, so the selection from an earlier run
            // does not carry over.
            AddClips.Clear();
        }
    }
}

/*
 * Adds a transition between two neighbouring clips, or swaps the material of one already there,
 * and can undo either. At construction the clips at index and index+1 are taken as given or looked
 * up, and any transition already between them is found. Its material decides whether Execute adds
 * or replaces, and whether UnExecute deletes or restores. Execute or UnExecute must run before
 * AfterExecuteCmd, which reads the mode they recorded, works out the frame to seek to and reports
 * the result through the callback unless the command is part of a batch.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.EnumType;
using SelneTro.Models;
using SelneTro.ProjectService.TrackOper.Logic.Media;
using SelneTro.ProjectService.TrackOper.Logic.Transition;
using System;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    internal class AddTransitionCommand : BaseCommand
    {
        //
        //          Act 267 ~ 600 
        //  ClipA[0 ~ 266] + ClipB[267 ~ 600]  ==
        //          Act 267 ~ 600 
        //              ||
        //          Act 267 ~ 600 
        //  ClipA[0 ~ 216] + Transition[217 ~ 316] + ClipB[317 ~ 600]
        //          Act 317 ~ 600 
        //

        public int SeekFrame { get { return _seekFrame; } }

        public ProjectOperEntity ProjectOper { get { return _projectOper; } }

        /// <summary>
        /// Left clip A of the pair; its EndTime anchors the seek frame.
        /// </summary>
        private AddClipContent _stClipContentA;
        private AddClipContent _stClipContentB;
        /// <summary>
        /// Transition found between A and B at construction, or the one created by Execute;
        /// ReplaceTransition and Delete both work on it.
        /// </summary>
        private AddTransitionContent _transitionContent;
        private MaterialModel _stMaterial;
        /// <summary>
        /// Material of the transition present at construction; null means there was none, so
        /// Execute adds and UnExecute deletes.
        /// </summary>
        private MaterialModel _srcMaterial;

        private Action<ProjectOperEntity> _afterExecCmd;
        /// <summary>
        /// Holds "Execute" or "UnExecute", set by those methods and read afterwards by
        /// AfterExecuteCmd and CalcSeekTime.
        /// </summary>
        private string _executeType;

        private int _index;
        private TransitionType _tranType;
        private double _duration;

        private string _thumbImage;
        private string _upThumbImage;

        private ProjectOperEntity _projectOper;

        private int _seekFrame;

        /// <summary>
        /// Cleared when TransitionLogic.AddTransition returns null; AfterExecuteCmd and UnExecute
        /// then do nothing.
        /// </summary>
        private bool _canAddTransition = true;

        public AddTransitionContent Selection;

        public AddTransitionCommand(AddClipContent stClipContentA, AddClipContent stClipContentB,
            MaterialModel stMaterial, TransitionType tranType, double duration, int index,
            Action<ProjectOperEntity> afterExecCmd, bool isBatchUpdate = false)
        {
            _stClipContentA = stClipContentA;
            _stClipContentB = stClipContentB;
            _stMaterial = stMaterial;
            _tranType = tranType;
            _duration = duration;
            _index = index;
            _afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            // Must follow the assignment of both clips; with either clip null it leaves
            // _srcMaterial null, so Execute will add.
            FindTransitionMaterial();
        }

        public AddTransitionCommand(MaterialModel stMaterial, TransitionType tranType, double duration, int index, Action<ProjectOperEntity> afterExecCmd = null
            , bool findClipContentAB = true, bool isBatchUpdate = false)
        {
            _stMaterial = stMaterial;
            _tranType = tranType;
            _duration = duration;
            _index = index;
            _afterExecCmd = afterExecCmd;
            IsBatchUpdate = isBatchUpdate;
            // When false, A and B stay null, so no existing transition is looked up and
            // CalcSeekTime leaves the seek frame untouched.
            if (findClipContentAB)
            {
                FindClipContentAB();
            }
            FindTransitionMaterial();
        }

        #region 公共方法
        public override void AfterExecuteCmd()
        {
            if (!_canAddTransition)
                return;
            CalcSeekTime();
            _projectOper = new ProjectOperEntity()
            {
                Status = ProjectOperStatus.TransitionAdd,
                TransitionContent = _transitionContent,
            };
            var tag = _thumbImage;
            // Undoing an added transition is reported as a deletion rather than an addition.
            if (_executeType == "UnExecute" &&
                _srcMaterial == null)
            {
                tag = _upThumbImage;
                _projectOper.Status = ProjectOperStatus.TransitionDelete;
            }
            _projectOper.Tag = tag;
            // Batch callers such as TransitionApplyAllCommand pass true and collect ProjectOper
            // themselves instead.
            if (!IsBatchUpdate)
                _afterExecCmd?.Invoke(_projectOper);
        }

        public override void AfterCPPCmd(string msg)
        {

        }

        public override CommandModel Execute()
        {
            _executeType = "Execute";
            var rtnCmd = new CommandModel();
            if (_srcMaterial == null)
            {
                // 原来是没有转场效果，现在增加转场效果
                AddTransition(rtnCmd);
            }
            else
            {
                // 原来有转场效果，现在变更转场效果
                ReplaceTransition(rtnCmd, _stMaterial);
            }
            Selection = _transitionContent;
            return rtnCmd;
        }

        public override CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            var rtnCmd = new CommandModel();
            if (!_canAddTransition)
                return rtnCmd;
            if (_srcMaterial != null)
            {
                // 撤销后，还是维持原来的转场效果
                ReplaceTransition(rtnCmd, _srcMaterial);
            }
            else
            {
                // 撤销后，不需要转场效果
                Delete(rtnCmd);
            }
            // Undo seeks to the end of clip A; AfterExecuteCmd recomputes this through
            // CalcSeekTime.
            if (_stClipContentA != null)
            {
                _seekFrame = _stClipContentA.EndTime;
            }
            // After undoing an add there is no transition left to select.
            Selection = _srcMaterial != null ? _transitionContent : null;
            return rtnCmd;
        }
        #endregion

        #region 保护方法
        /// <summary>
        /// Seeks to the end frame of A, shifted by half the transition length. For example, if A
        /// ends at 266, an End transition whose Out is "100" gives 266 + 50 = 316, and a Start
        /// transition whose In is "100" gives 216. In and Out are strings parsed with int.Parse,
        /// which throws on text that is not an integer. Other transition types keep A's end frame.
        /// </summary>
        private void CalcSeekTime()
        {
            if (_stClipContentA != null)
            {
                _seekFrame = _stClipContentA.EndTime;
                // After undoing an add the transition is gone, so A's end frame is used as is.
                if (_executeType == "UnExecute" && _srcMaterial == null)
                    return;
                if (_transitionContent.TransitionType == TransitionType.End)
                {
                    _seekFrame += int.Parse(_transitionContent.Out) / 2;
                }
                else if (_transitionContent.TransitionType == TransitionType.Start)
                {
                    _seekFrame -= int.Parse(_transitionContent.In) / 2;
                }
            }
        }

        /// <summary>
        /// Looks up only by the IDs of A and B; the thumbnail of the found material becomes the tag
        /// that AfterExecuteCmd reports.
        /// </summary>
        private void FindTransitionMaterial()
        {
            if (_stClipContentA == null || _stClipContentB == null)
                return;
            using (var tranLogic = new TransitionLogic())
            {
                _transitionContent = tranLogic.FindTransition(_stClipContentA.ID, _stClipContentB.ID);
                if (_transitionContent != null)
                {
                    _srcMaterial = _transitionContent.RawModel;
                    _thumbImage = tranLogic.CreateThumbImage(_srcMaterial);
                }
            }
        }

        private void FindClipContentAB()
        {
            // 查找比较特殊，需要先执行一下，找到Clip，然后通过Clip来获取Transition
            using (var mediaLogic = new MediaLogic())
            {
                // Either lookup may return null, for example when index points at the last clip;
                // the transition lookup then does nothing.
                _stClipContentA = mediaLogic.FindByIndex(_index); // 得到 A
                _stClipContentB = mediaLogic.FindByIndex(_index + 1);  // 得到 B
            }
        }

        /// <summary>
        /// Adds with the requested material, type, duration and index. The returned pair holds the
        /// new transition content and the commands to send, and those commands are merged into
        /// stCmd.
        /// </summary>
        private void AddTransition(CommandModel stCmd)
        {
            using (var tranLogic = new TransitionLogic())
            {
                var data = tranLogic.AddTransition(_stMaterial, _duration, _tranType, _index);
                if (data == null)
                {
                    _canAddTransition = false;
                    return;
                }
                _transitionContent = data.Item1;
                stCmd.Combine(data.Item2);
                _thumbImage = tranLogic.CreateThumbImage(_stMaterial);
            }
        }

        /// <summary>
        /// Re-stamps the pair indexes from _index before replacing, because the stored content
        /// comes from the lookup at construction; this needs _transitionContent to be set.
        /// </summary>
        private void ReplaceTransition(CommandModel stCmd, MaterialModel materialModel)
        {
            var transition = _transitionContent;
            transition.Index_A = _index;
            transition.Index_B = _index + 1;
            using (var tranLogic = new TransitionLogic())
            {
                var rtnCmd = tranLogic.ReplaceTransition(transition, materialModel);
                stCmd.Combine(rtnCmd);
                _thumbImage = tranLogic.CreateThumbImage(materialModel);
            }
        }

        /// <summary>
        /// Removes the transition that Execute created, using the content AddTransition stored.
        /// </summary>
        private void Delete(CommandModel stCmd)
        {
            using (var tranLogic = new TransitionLogic())
            {
                var cmd = tranLogic.DeleteTransition(_transitionContent);
                stCmd.Combine(cmd);
            }
        }

        #endregion
    }
}

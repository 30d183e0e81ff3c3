/*
 * Splits one clip into several pieces at the given time ranges as one undoable command. The first
 * range is applied by trimming the original clip, and each further range becomes a MedisAddCommand
 * that inserts a copy at the following index. A transition found after the clip is deleted and
 * recreated at the last piece. Execute runs the trim, the transition delete, the adds and the
 * transition add. UnExecute undoes the new transition and pieces first, then the trim and the
 * deleted transition. AfterExecuteCmd relays the child hooks in the matching order, then reports
 * AfterFullSplit, a seek update and a new selection.
 */
using Collections = System.Collections.Generic;
using Models = SelneTro.Models.JsonModels;
using BridgeModels = SelneTro.Bridge.Models;
using CommunicationModels = SelneTro.Communication;
using SelneTro.Communication;
using ProjectServiceLogic = SelneTro.ProjectService.TrackOper.Logic;
using ProjectServiceHelper = SelneTro.ProjectService.Helper;
using GASerice = SelneTro.GAService.Models;
using SelneTro.ProjectService.TrackOper.Logic.Track;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 彻底分割
    /// </summary>
    class FullSplitMediaCommand : BridgeModels.BaseCommand
    {
        /// <summary>
        /// Each tuple's Item1 and Item2 give the in and out of one piece; the two string items are
        /// not read here.
        /// </summary>
        Collections::List<System.Tuple<int, int, string, string>> _lstSplitTime;
        System.Action<BridgeModels.ProjectOperEntity> _afterExecCmd;
        Models::AddClipContent _clipContent;
        /// <summary>
        /// Trim that turns the original clip into the first piece.
        /// </summary>
        MedisTrimCommand _trimMediaCommand;
        /// <summary>
        /// One add command per range after the first, at ascending indexes.
        /// </summary>
        Collections::List<MedisAddCommand> _lstAddCommand;
        /// <summary>
        /// Set only when a transition is found after the clip; it is paired with
        /// _addTransitionCommand.
        /// </summary>
        DeleteTransitionCommand _deleteTransitionCommand;
        AddTransitionCommand _addTransitionCommand;
        /// <summary>
        /// The transition found before the clip; it only feeds the seek time used after undo.
        /// </summary>
        Models::AddTransitionContent _upTransitionContent;
        string _executeType;
        /// <summary>
        /// Reused across runs and cleared in SetSelection each time.
        /// </summary>
        BridgeModels.SelectionEneity _selectionEneity;
        /// <summary>
        /// Seek target after undo: the clip's begin time plus the Out of the preceding transition,
        /// when there is one.
        /// </summary>
        int _transitionEndTime;
        int _seekTime;

        public FullSplitMediaCommand(Models::AddClipContent clipContent, Collections::List<System.Tuple<int, int, string, string>> lstSplitTime, System.Action<BridgeModels.ProjectOperEntity> afterExecCmd)
        {
            _clipContent = clipContent;
            _lstSplitTime = lstSplitTime;
            _afterExecCmd = afterExecCmd;
            // Assigned before InitCommand because HandelTransition adds to this value.
            _transitionEndTime = _clipContent.BeginTime;
            InitCommand();
            // Created after InitCommand; only SetSelection uses it.
            _selectionEneity = new BridgeModels.SelectionEneity();
        }

        public override void AfterExecuteCmd()
        {
            // Default seek is the clip's begin time; the branches below may replace it.
            _seekTime = _clipContent.BeginTime;
            if (_executeType=="Execute")
            {
                if (_trimMediaCommand != null)
                {
                    _trimMediaCommand.AfterExecuteCmd();
                }
                if (_deleteTransitionCommand != null)
                {
                    _deleteTransitionCommand.AfterExecuteCmd();
                }

                // After Execute, the first added piece's SeekFrame becomes the seek time.
                for (int i=0;i< _lstAddCommand.Count;i++)
                {
                    MedisAddCommand command = _lstAddCommand[i];
                    if (i == 0)
                    {
                        _seekTime = command.SeekFrame;
                    }
                    command.AfterExecuteCmd();
                }
                
                if (_addTransitionCommand != null)
                {
                    _addTransitionCommand.AfterExecuteCmd();
                }
            }
            else
            {
                // Undo hooks run in the same order as UnExecute: transition add, pieces, trim,
                // transition delete.
                if (_addTransitionCommand != null)
                {
                    _addTransitionCommand.AfterExecuteCmd();
                }
                foreach (var command in _lstAddCommand)
                {
                    command.AfterExecuteCmd();
                }
                if (_trimMediaCommand != null)
                {
                    _trimMediaCommand.AfterExecuteCmd();
                }
                if (_deleteTransitionCommand != null)
                {
                    _deleteTransitionCommand.AfterExecuteCmd();
                }
            }
            // Example: a clip beginning at 100 after a HEAD transition with Out "20" seeks to 120
            // after undo.
            if (_executeType == "UnExecute")
            {
                _seekTime = _transitionEndTime;
            }

            // Sends AfterFullSplit and then UpdateSeekFrame with the same seek time, followed by
            // the selection update.
            _afterExecCmd?.Invoke(new BridgeModels.ProjectOperEntity() { Status = BridgeModels.ProjectOperStatus.AfterFullSplit, ClipContent = _clipContent, SeekTime= _seekTime });
            _afterExecCmd?.Invoke(new BridgeModels.ProjectOperEntity() { Status = BridgeModels.ProjectOperStatus.UpdateSeekFrame, SeekTime = _seekTime });
            SetSelection();
        }

        public override void AfterCPPCmd(string msg)
        {
            // The message is forwarded in undo order whatever the last direction was.
            if (_addTransitionCommand != null)
            {
                _addTransitionCommand.AfterCPPCmd(msg);
            }
            foreach (var command in _lstAddCommand)
            {
                command.AfterCPPCmd(msg);
            }
            if (_trimMediaCommand != null)
            {
                _trimMediaCommand.AfterCPPCmd(msg);
            }
            if (_deleteTransitionCommand != null)
            {
                _deleteTransitionCommand.AfterCPPCmd(msg);
            }
        }

        public override CommunicationModels.CommandModel Execute()
        {
            _executeType = "Execute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();
            // Execute order: trim the original, delete the following transition, insert the
            // remaining pieces, then add the transition at the last piece.
            if (_trimMediaCommand != null)
            {
                CommunicationModels.CommandModel stTrmCmd = _trimMediaCommand.Execute();
                stCmd.Combine(stTrmCmd);
            }

            if (_deleteTransitionCommand != null)
            {
                CommunicationModels.CommandModel stTransCmd = _deleteTransitionCommand.Execute();
                stCmd.Combine(stTransCmd);
            }

            foreach (var command in _lstAddCommand)
            {
                CommunicationModels.CommandModel stClipCmd = command.Execute();
                stCmd.Combine(stClipCmd);
            }

            if (_addTransitionCommand != null)
            {
                CommunicationModels.CommandModel stTransCmd = _addTransitionCommand.Execute();
                stCmd.Combine(stTransCmd);
            }
            return stCmd;
        }

        public override CommunicationModels.CommandModel UnExecute()
        {
            _executeType = "UnExecute";
            CommunicationModels.CommandModel stCmd = new CommunicationModels.CommandModel();
            if (_addTransitionCommand != null)
            {
                CommunicationModels.CommandModel stTransCmd = _addTransitionCommand.UnExecute();
                stCmd.Combine(stTransCmd);
            }

            foreach (var command in _lstAddCommand)
            {
                CommunicationModels.CommandModel stClipCmd = command.UnExecute();
                stCmd.Combine(stClipCmd);
            }

            if (_trimMediaCommand != null)
            {
                CommunicationModels.CommandModel stTrmCmd = _trimMediaCommand.UnExecute();
                stCmd.Combine(stTrmCmd);
            }

            if (_deleteTransitionCommand != null)
            {
                CommunicationModels.CommandModel stTransCmd = _deleteTransitionCommand.UnExecute();
                stCmd.Combine(stTransCmd);
            }

            return stCmd;
        }
        /// <summary>
        /// 初始化操作
        /// </summary>
        void InitCommand()
        {
            // Logs the user operation and analytics event before the child commands are built.
            RecodeOperate(_clipContent.RawModel);
            _lstAddCommand = new Collections::List<MedisAddCommand>();
            InitFullSplit();
            // Reads _lstSplitTime and the clip's Index to decide where the recreated transition
            // goes.
            HandelTransition();
        }

        void RecodeOperate(SelneTro.Models.MaterialModel material)
        {
            // Both calls are skipped when the corresponding base member is null.
            _userOperate?.GeneralOperate("full split operate", $"{material.FileName} execute full split operate");
            _gAService?.RecordBehavior(new GASerice::MaterialSplitModel());
        }

        /// <summary>
        /// 初始化Add 操作
        /// </summary>
        void InitFullSplit()
        {
            int index = _clipContent.Index;

            // The clip's In and Out are stored as text and parsed as integers; a non-integer value
            // throws.
            int in_iIn = int.Parse(_clipContent.In);
            int in_iOut = int.Parse(_clipContent.Out);
            for (int i = 0; i < _lstSplitTime.Count; i++)
            {
                var clipIn = _lstSplitTime[i];
                int iIn = clipIn.Item1;
                int iOut = clipIn.Item2;

                if (i == 0)
                {
                    //首个片段，直接分割即可
                    _trimMediaCommand = new MedisTrimCommand(_clipContent, 0, iOut - in_iOut, _afterExecCmd, true);
                    continue;
                }
                // Pieces go right after the clip; for example, a clip at index 3 split into three
                // ranges gets new pieces at 4 and 5.
                index = index + 1;
                // The last flag is true only for the final range, which decides whether the
                // fade-out is kept.
                var command = InitAddCommand(_clipContent, iIn, iOut, index, i + 1 == _lstSplitTime.Count);
                _lstAddCommand.Add(command);
            }
        }

        /// <summary>
        /// 创建AddCommand
        /// </summary>
        MedisAddCommand InitAddCommand(Models::AddClipContent in_stClipContent, int in_iIn, int in_iOut, int in_iIndex, bool in_bLast = true)
        {
            // Speed is derived from the Resource text, and a leading "-" marks the clip as
            // reversed.
            double doSpeed = ProjectServiceHelper::ClipHelper.GetSpeed(in_stClipContent.Resource); //转换成Speed
            bool bReversal = in_stClipContent.Resource.StartsWith("-");
            Collections::List<Models::AddFilterContent> Filters = new Collections::List<Models::AddFilterContent>();

            // Fade-in filters are dropped from every added piece, fade-out is kept only on the
            // last piece, and all other effects are copied.
            foreach (var fc in in_stClipContent.EffectIds)
            {
                if (fc.Title == "volumefadein")
                {
                    continue;
                }
                else if (fc.Title == "volumefadeout")
                {
                    if (in_bLast)
                    {
                        //最后一个分割的片段要有衰减音量
                        Filters.Add(fc);
                    }
                    continue;
                }
                Filters.Add(fc);
            }
            
            // The new piece reuses the original clip's material, attributes, colour settings,
            // speed, direction and type, with its own in, out and index.
            return new MedisAddCommand(_afterExecCmd, in_stClipContent.RawModel, Filters, in_stClipContent.AttributeInfo, in_stClipContent.AttributeInfo.Brightness,
                   in_stClipContent.AttributeInfo.Saturation, in_stClipContent.AttributeInfo.Contrast, in_stClipContent.AttributeInfo.LUT3D,
                   in_iIndex, doSpeed, bReversal, in_stClipContent.Type, in_iIn, in_iOut);
        }
        /// <summary>
        /// 修改转场
        /// </summary>
        void HandelTransition()
        {
            int index = _clipContent.Index;
            Models::AddTransitionContent downTransitionContent = null;
            using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                // Two lookups are made with the clip ID in the second and then the first argument;
                // the first result only adjusts the undo seek time, and the second is deleted and
                // recreated.
                _upTransitionContent = transitionLogic.FindTransition("", _clipContent.ID);
                downTransitionContent = transitionLogic.FindTransition(_clipContent.ID, "");
            }
            if (_upTransitionContent != null)
            {
                //计算前面转场的值
                _transitionEndTime = _transitionEndTime + CalcTranOut(_upTransitionContent);
            }

            if (downTransitionContent != null)
            {
                int clipAIndex = 0;
                if (_lstSplitTime != null)
                {
                    // The recreated transition goes on the last piece; for example, index 3 with
                    // three ranges gives 5. If the list is null, the index stays 0.
                    clipAIndex = index + _lstSplitTime.Count - 1;
                }
                _deleteTransitionCommand = new DeleteTransitionCommand(downTransitionContent, _afterExecCmd);
                // The transition is recreated with the same material, type and duration as the
                // deleted one.
                _addTransitionCommand = new AddTransitionCommand(downTransitionContent.RawModel, downTransitionContent.TransitionType, downTransitionContent.Duration, clipAIndex, _afterExecCmd);
            }
        }


        /// <summary>
        /// HEAD and CENTER transitions contribute their Out value parsed as an integer; any other
        /// type contributes 0.
        /// </summary>
        int CalcTranOut(Models::AddTransitionContent transition)
        {
            int out_in = 0; //计算的时间值
            switch (transition.TransitionType)
            {
                case SelneTro.Models.Model.EnumType.TransitionType.HEAD:
                    out_in = int.Parse(transition.Out);
                    break;
                case SelneTro.Models.Model.EnumType.TransitionType.CENTER:
                    out_in = int.Parse(transition.Out);
                    break;
            }
            return out_in;
        }

        void SetSelection()
        {
            // After Execute, the selection is the first added piece's Selection when it is not
            // null; after undo, it is the original clip.
            _selectionEneity.Clear();
            if (_executeType == "Execute")
            {
                var gcommand = _lstAddCommand[0];
                if (gcommand.Selection != null)
                {
                    _selectionEneity.AddClips.Add(gcommand.Selection);
                }
            }
            else
            {
                _selectionEneity.AddClips.Add(_clipContent);
            }
            _afterExecCmd?.Invoke(new BridgeModels.ProjectOperEntity() { Status = BridgeModels.ProjectOperStatus.SetSelection, Selection = _selectionEneity });
        }
    }
}

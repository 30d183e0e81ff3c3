/*
 * Switches a transition's duration and mode between an old and a new property set as an undoable
 * command. Execute applies desEditProperties and UnExecute applies srcEditProperties, both through
 * EditTransition. The constructor looks up clip A by ClipAID to fix the media index used when the
 * transition is rebuilt and the seek frame, which is that clip's end time. Before each edit, a
 * JSON round trip snapshots _clipContent into _srcTransitionContent, so the report and EditTrans
 * carry the content together with its state just before the last edit. With applyAll set,
 * AfterExecuteCmd sends nothing.
 */
using System;
using CommunicationModels = SelneTro.Communication;
using SelneTro.Communication;
using BridgeModels = SelneTro.Bridge.Models;
using Models = SelneTro.Models.JsonModels;
using ProjectServiceLogic = SelneTro.ProjectService.TrackOper.Logic;
using JNewtonsoft = Newtonsoft.Json;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 撤销重做编辑片段
    /// </summary>
    class EditTransitionCommand : BridgeModels.BaseCommand
    {
        Models::AddTransitionContent _clipContent;
        /// <summary>
        /// Property set applied on undo.
        /// </summary>
        SelneTro.Models.Model.PropertyEditModel.TransitionPropertiesModel _srcEditProperties;
        /// <summary>
        /// Property set applied on execute.
        /// </summary>
        SelneTro.Models.Model.PropertyEditModel.TransitionPropertiesModel _desEditProperties;
        Action<BridgeModels::ProjectOperEntity> _afterExecCmd;
        string _executeType;
        /// <summary>
        /// Index of clip A, passed to CreateTransitionOfProperty on every edit.
        /// </summary>
        int _index;
        int _seekFrame;
        public int SeekFrame { get => _seekFrame; }
        Models::AddTransitionContent _srcTransitionContent;//保存原来的转场内容
        /// <summary>
        /// A new two-element array is built on each read: element 0 is the live content and element
        /// 1 is the snapshot, which is null until the first edit.
        /// </summary>
        public Models::AddTransitionContent[] EditTrans { get => (new Models::AddTransitionContent[] { _clipContent, _srcTransitionContent }); }
        bool _applyAll;

        public EditTransitionCommand(Models::AddTransitionContent clipContent, SelneTro.Models.Model.PropertyEditModel.TransitionPropertiesModel srcEditProperties,
            SelneTro.Models.Model.PropertyEditModel.TransitionPropertiesModel desEditProperties, Action<BridgeModels::ProjectOperEntity> afterExecCmd,
            bool applyAll = false)
        {
            _clipContent = clipContent;
            _srcEditProperties = srcEditProperties;
            _desEditProperties = desEditProperties;
            _afterExecCmd = afterExecCmd;
            // The lookup runs before _applyAll is assigned; it does not read that field.
            FindTransitionIndex();
            _applyAll = applyAll;
        }

        /// <summary>
        /// 执行cpp命令完后执行
        /// </summary>
        public override void AfterExecuteCmd()
        {
            //应用全部不需要发消息
            if (!_applyAll)
            {
                // Reports TransitionEdit with the live content and, as Tag, the pre-edit snapshot.
                var projectOperEntity = new BridgeModels::ProjectOperEntity()
                {
                    Status = BridgeModels::ProjectOperStatus.TransitionEdit,
                    TransitionContent = _clipContent,
                    Tag = _srcTransitionContent
                };
                _afterExecCmd?.Invoke(projectOperEntity);
            }
        }

        public override void AfterCPPCmd(string msg)
        { 
        }


        /// <summary>
        /// 执行修改属性撤销重做
        /// </summary>
        public override CommunicationModels::CommandModel Execute()
        {
            CommunicationModels::CommandModel stCmd = new CommunicationModels::CommandModel();
            EditTransition(_desEditProperties, stCmd);
            return stCmd;
        }

        /// <summary>
        /// 执行修改属性撤销重做
        /// </summary>
        public override CommunicationModels::CommandModel UnExecute()
        {
            CommunicationModels::CommandModel stCmd = new CommunicationModels::CommandModel();
            EditTransition(_srcEditProperties, stCmd);
            return stCmd;
        }
        void FindTransitionIndex()
        {
            using (var mediaLogic = new ProjectServiceLogic::Media.MediaLogic())
            {
                // Clip A is looked up once here; its Index and EndTime are not refreshed on later
                // runs.
                var clipContent = mediaLogic.FindByClipID(_clipContent.ClipAID);
                _index = clipContent.Index;
                _seekFrame = clipContent.EndTime;
            }
        }

        void EditTransition(SelneTro.Models.Model.PropertyEditModel.TransitionPropertiesModel propertiesModel, CommunicationModels::CommandModel stCmd)
        {
            using (var transitionLogic = new ProjectServiceLogic::Transition.TransitionLogic())
            {
                //保存原来的转场内容
                string json = JNewtonsoft::JsonConvert.SerializeObject(_clipContent);
                // The serialize/deserialize pair yields a separate object, so later changes to
                // _clipContent do not reach the snapshot; only members that Json.NET serializes
                // are carried over.
                _srcTransitionContent = JNewtonsoft::JsonConvert.DeserializeObject<Models::AddTransitionContent>(json);

                // Builds a new transition from the same raw material with the chosen duration and
                // mode at clip A's index, keeping the existing ID.
                Models::AddTransitionContent newEditProperty = transitionLogic.CreateTransitionOfProperty(_clipContent.RawModel,
                    propertiesModel.TransitionDuration, propertiesModel.TransitionMode, _index, _clipContent.ID);
                // If no transition could be built, nothing is merged and stCmd stays as passed in.
                if (newEditProperty != null)
                {
                    CommunicationModels::CommandModel stOrderCmd = transitionLogic.EditProperty(_clipContent, newEditProperty);
                    stCmd.Combine(stOrderCmd);
                }
            }
        }
    }
}

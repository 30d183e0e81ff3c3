/*
 * Switches the LUT 3D lookup effect on a single clip between a source LUT and a changed LUT. Each
 * LUT is kept as a label and source value taken from the two property models at construction.
 * Execute applies the changed LUT and UnExecute restores the source one, both through the media
 * logic's LUT change. The post-execution hooks do nothing.
 */
using SelneTro.Bridge.Models;
using SelneTro.Communication;
using SelneTro.Models.JsonModels;
using SelneTro.Models.Model.PropertyEditModel;
using SelneTro.ProjectService.TrackOper.Logic.Media;

namespace SelneTro.Bridge.SingleFlow.Project.Media
{
    /// <summary>
    /// 设置素材LUT的3D查找表效果ED-LUT3D参数
    /// </summary>
    internal class LUT3DCommand : BaseCommand
    {
        //原始属性
        private MedisRotationEditPropertiesModel _srcPropertiesModel;

        //修改属性
        private MedisRotationEditPropertiesModel _changePropertiesModel;

        private AddClipContent _stClipContent;

        private string _srcLutLabel;
        private string _srcLutSource;

        private string _changeLutLabel;
        private string _changeLutSource;

        /// <summary>
        /// Reads LUTItem from both models immediately, so each model must carry a LUTItem; only its
        /// label and value are kept for later use.
        /// </summary>
        public LUT3DCommand(AddClipContent stClipContent, MedisRotationEditPropertiesModel srcPropertiesModel, MedisRotationEditPropertiesModel changePropertiesModel)
        {
            _stClipContent = stClipContent;
            _srcPropertiesModel = srcPropertiesModel as MedisRotationEditPropertiesModel;
            _changePropertiesModel = changePropertiesModel as MedisRotationEditPropertiesModel;

            _srcLutLabel = srcPropertiesModel.LUTItem.Label;
            _srcLutSource = srcPropertiesModel.LUTItem.Value;

            _changeLutLabel = changePropertiesModel.LUTItem.Label;
            _changeLutSource = changePropertiesModel.LUTItem.Value;
        }

        public override void AfterExecuteCmd()
        {

        }

        public override void AfterCPPCmd(string msg)
        {
        }

        public override CommandModel Execute()
        {
            CommandModel stModel = new CommandModel();

            // Only the labels are compared. If they match, no change is made even when the source
            // values differ, and the returned model stays empty.
            if (_srcLutLabel != _changeLutLabel)
            {
                CommandModel stLutCommandModel = ChangeLutEffect(_changeLutLabel, _changeLutSource);
                stModel.Combine(stLutCommandModel);
            }


            return stModel;
        }

        public override CommandModel UnExecute()
        {
            CommandModel stModel = new CommandModel();

            if (_srcLutLabel != _changeLutLabel)
            {
                CommandModel stLutCommandModel = ChangeLutEffect(_srcLutLabel, _srcLutSource);
                stModel.Combine(stLutCommandModel);
            }


            return stModel;
        }

        /// <summary>
        /// Shared by Execute and UnExecute; the direction depends only on which label and source
        /// pair the caller passes.
        /// </summary>
        private CommandModel ChangeLutEffect(string in_strLutLabel, string in_strLutSource)
        {
            CommandModel stResultModel = new CommandModel();

            using (MediaLogic stLogic = new MediaLogic())
            {
                stResultModel = stLogic.ChangeLutEffect(_stClipContent, in_strLutLabel, in_strLutSource);
            }


            return stResultModel;
        }
    }
}

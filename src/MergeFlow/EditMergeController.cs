/*
 * Handles edit requests by combining a ThumbImageController with an EditController, which receives
 * the thumb controller's FrameToImage as a delegate. UpdateEdit asks for a background refresh only
 * when the edit list has items and the controller registered as "Preview" is not playing. It then
 * always pushes the preview edit data.
 */
using System.Linq;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.EnumType;
using SelneTro.Bridge.SingleFlow.Edit;

namespace SelneTro.Bridge.MergeFlow
{
    internal class EditMergeController : BaseMergeController
    {
        private readonly ThumbImageController _ThumbImageController;
        public EditMergeController()
        {
            _ThumbImageController = new ThumbImageController();
            // This must come after _ThumbImageController is created, because it captures that
            // instance's FrameToImage. It is assigned after the base constructor has already run
            // InitApi.
            _EditController = new EditController(_ThumbImageController.FrameToImage);
        }

        public override void InitApi()
        {
            _dicApi["RegisterUpdateEdit"] = RegisterUpdateEdit;
            _dicApi["GetImageByPosition"]= GetImageByPosition;
        }

        public ResponseEntity RegisterUpdateEdit(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();
            // If Data is null or of another type, nothing is registered and Code keeps its default
            // value.
            var entity = requestEntity.Data as EditRegisterRequestEntity;
            if (entity != null)
            {
                _EditController?.RegisterUpdateEditEvent(entity);
                res.Code = 1;
            }
            return res;
        }

        public ResponseEntity GetImageByPosition(RequestEntity requestEntity)
        {
            var res = new ResponseEntity();
            var entity = requestEntity.Data as EditBackgroundEntity;
            if (entity != null)
            {
                res.Data = _ThumbImageController.GetBackgroundImage(entity);
                res.Code = 1;
            }
            return res;

        }

        public void UpdateEdit(EditRequestEntity entity)
        {
            // With an empty list, no background fetch happens, so AfterGetBackground is invoked
            // directly. With items while the player is Playing, this method invokes neither
            // UpdateBackground nor AfterGetBackground.
            if (entity.EditElementList.Any())
            {
                //当处于播放状态中时不拉取,未播放则拉取
                if (PlayerMainPreview.GetPlayerMainPreviewController().Status != PlayStatus.Playing)
                {
                    _EditController.UpdateBackground(entity.Position, entity.AfterGetBackground);
                }
            }
            else
            {
                entity.AfterGetBackground?.Invoke();
            }
            // The preview data is updated on every path, after the background branch has run.
            _EditController.UpdatePreviewEditData(entity);//更新预览数据
        }

        /// <summary>
        /// The controller is looked up through Entry on every access. The as cast yields null if
        /// "Preview" maps to a controller of another type.
        /// </summary>
        private PreviewMergeController PlayerMainPreview => GetController("Preview") as PreviewMergeController;

        private EditController _EditController;
        public EditController EditController => _EditController;
    }
}

/*
 * Handles preview-edit routes that register edit-update listeners and fetch background images, and
 * exposes UpdateEdit for other controllers. UpdateEdit fetches a new background only when edit
 * elements exist and the preview isn't playing, then always pushes the edit data.
 */
using SelneTro.Bridge.SingleFlow.Edit;
using SelneTro.Bridge.Preview;
using SelneTro.Bridge.Models;
using SelneTro.Models.Model.EnumType;
using System.Linq;
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Models.Interfaces;

namespace SelneTro.Bridge.FlowController.SimpleTrack
{
    [RouteAttribute(Name = "PreivewEdit")]
    class EditMergeController : BaseController
    {
        private ThumbImageController _ThumbImageController;
        private EditController _EditController;
        public EditController EditController { get { return _EditController; } }
        public EditMergeController()
        {
            _ThumbImageController = new ThumbImageController();
            // FrameToImage is passed as a method group, so _ThumbImageController must exist before
            // this line.
            _EditController = new EditController(_ThumbImageController.FrameToImage);
        }
        [RouteAttribute(Name = "RegisterUpdateEdit")]
        public ResponseEntity RegisterUpdateEdit(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            // Code stays 0, meaning not successful, when Data is not an EditRegisterRequestEntity.
            if (requestEntity.Data is EditRegisterRequestEntity entity)
            {
                _EditController?.RegisterUpdateEditEvent(entity);
                responseEntity.Code = 1;
            }
            return responseEntity;
        }

        [RouteAttribute(Name = "GetImageByPosition")]
        public ResponseEntity GetImageByPosition(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            if (requestEntity.Data is EditBackgroundEntity entity)
            {
                responseEntity.Data = _ThumbImageController.GetBackgroundImage(entity);
                responseEntity.Code = 1;
            }
            return responseEntity;
        }

        public void UpdateEdit(EditRequestEntity entity)
        {
            // With no edit elements no background is fetched, so the callback is invoked directly;
            // while the preview is Playing, this method does neither.
            if (entity.EditElementList.Any())
            {
                if (PlayerMainPreview.GetPlayerMainPreviewController().Status != PlayStatus.Playing)
                {
                    _EditController.UpdateBackground(entity.Position, entity.AfterGetBackground);
                }
            }
            else
            {
                entity.AfterGetBackground?.Invoke();
            }
            _EditController.UpdatePreviewEditData(entity);
        }

        /// <summary>
        /// This is resolved on each access rather than in the constructor, because controllers are
        /// created while Entry is still being built.
        /// </summary>
        private PreviewMergeController PlayerMainPreview
        {
            get { return GetController("Preview") as PreviewMergeController; }
        }
    }
}

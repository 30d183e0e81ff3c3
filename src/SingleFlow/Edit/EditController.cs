using System;
using SelneTro.Bridge.Models;

namespace SelneTro.Bridge.SingleFlow.Edit
{
    internal class EditController
    {
        private Func<EditBackgroundEntity, string> _frameToImage;

        public EditController(Func<EditBackgroundEntity, string> frameToImage)
        {
            _frameToImage = frameToImage;
        }

        public void RegisterUpdateEditEvent(EditRegisterRequestEntity entity)
        {
            throw new NotImplementedException();
        }

        public void UpdateBackground(int position, Action afterGetBackground)
        {
            throw new NotImplementedException();
        }

        public void UpdatePreviewEditData(EditRequestEntity entity)
        {
            throw new NotImplementedException();
        }
    }
}

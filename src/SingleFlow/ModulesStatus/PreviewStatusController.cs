/*
 * Publishes preview module status changes through the callback given at construction.
 * ShowPreviewEdit sends ShowPreviewEdit unless the main player's status is None, and
 * ShowPreviewPlayer always sends ShowPreviewPlayer. Each has an overload: one reads the status
 * through a getter instead of the merge controller, and one takes no argument.
 */
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Bridge.Models;
using System;

namespace SelneTro.Bridge.SingleFlow.ModulesStatus
{
    /// <summary>
    /// 预览模块
    /// </summary>
    internal class PreviewStatusController : IDisposable
    {
        private Action<ModulesStatusEntity> _modulesStatusEvent;

        public PreviewStatusController(Action<ModulesStatusEntity> modulesStatusEvent)
        {
            _modulesStatusEvent = modulesStatusEvent;
        }

        /// <summary>
        /// 编辑状态预览
        /// </summary>
        public void ShowPreviewEdit(PreviewMergeController previewController)
        {
            // When the main preview player's status is None, no event is sent.
            if (previewController.GetPlayerMainPreviewController().Status == SelneTro.Models.Model.EnumType.PlayStatus.None)
                return;

            var entity = new ModulesStatusEntity()
            {
                Status = Models.ModulesStatus.ShowPreviewEdit,
            };

            _modulesStatusEvent?.Invoke(entity);
        }

        /// <summary>
        /// 播放状态预览
        /// </summary>
        public void ShowPreviewPlayer(PreviewMergeController previewController)
        {
            // The controller argument is not read, so passing null is allowed, as the
            // parameterless overload does.
            var entity = new ModulesStatusEntity()
            {
                Status = Models.ModulesStatus.ShowPreviewPlayer,
            };

            _modulesStatusEvent?.Invoke(entity);
        }

        /// <summary>
        /// As ShowPreviewEdit(PreviewMergeController), with the main player's status read through getPlayStatus.
        /// </summary>
        public void ShowPreviewEdit(Func<SelneTro.Models.Model.EnumType.PlayStatus> getPlayStatus)
        {
            // The getter is invoked once per call and must not be null.
            if (getPlayStatus() == SelneTro.Models.Model.EnumType.PlayStatus.None)
                return;

            _modulesStatusEvent?.Invoke(new ModulesStatusEntity() { Status = Models.ModulesStatus.ShowPreviewEdit });
        }

        public void ShowPreviewPlayer()
        {
            ShowPreviewPlayer(null);
        }

        public void Dispose()
        {
        }
    }
}

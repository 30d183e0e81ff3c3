/*
 * Publishes status changes for the edit-properties module through the callback given at
 * construction. Both methods send ShowEditProperties, with or without the timeline content and
 * selection.
 */
using SelneTro.Bridge.Models;
using SelneTro.Models.Interfaces;
using System;
using System.Collections.Generic;

namespace SelneTro.Bridge.SingleFlow.ModulesStatus
{
    /// <summary>
    /// 编辑属性模块
    /// </summary>
    internal class EditStatusController : IDisposable
    {
        private Action<ModulesStatusEntity> _modulesStatusEvent;

        public EditStatusController(Action<ModulesStatusEntity> modulesStatusEvent)
        {
            _modulesStatusEvent = modulesStatusEvent;
        }

        public void ShowEdit(int currentPoint, List<ITimeLineItem> timeLineItems, List<ITimeLineItem> selectionElementList)
        {
            // currentPoint is not read. The timeline items go out as SelectedContent alongside the
            // selection list.
            ModulesStatusEntity entity = new ModulesStatusEntity()
            {
                SelectedContent = timeLineItems,
                SelectionElementList = selectionElementList,
                Status = Models.ModulesStatus.ShowEditProperties
            };

            _modulesStatusEvent?.Invoke(entity);
        }

        public void ShowNoneEdit()
        {
            // Same status as ShowEdit but with no content or selection lists, so receivers get
            // nothing to show.
            var entity = new ModulesStatusEntity()
            {
                Status = Models.ModulesStatus.ShowEditProperties
            };

            _modulesStatusEvent?.Invoke(entity);
        }

        public void Dispose()
        {
        }
    }

}

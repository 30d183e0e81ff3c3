/*
 * Decides whether the main preview shows the edit view or the plain player, driven by selection
 * requests, and passes module status changes on to handlers registered per module name.
 * SelectedClipContent and UpdatePreviewEdit set _showPreviewEdit, ask the preview edit controller
 * to refresh, and read the flag again inside the AfterGetBackground callback to pick the view;
 * SelectedPreview switches at once. The two status sub-controllers report back through
 * OnModulesStatusEvent, which calls every registered handler. Other controllers are looked up by
 * name on each use and may be absent.
 */
using SelneTro.Bridge;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.ModulesStatus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.MergeFlow
{
    class ModulesStatusMergeController: BaseMergeController
    {
        /// <summary>
        /// Both sub-controllers get a callback into OnModulesStatusEvent, so any status they raise
        /// reaches every handler added through AddStatusEvent.
        /// </summary>
        public ModulesStatusMergeController()
        {
            _dicModulesStatusEvent = new Dictionary<string, Action<ModulesStatusEntity>>();
            _previewStatusController = new PreviewStatusController((modulesStatusEntity) => OnModulesStatusEvent(modulesStatusEntity));
            _editStatusController = new EditStatusController((modulesStatusEntity) => OnModulesStatusEvent(modulesStatusEntity));
        }

        public override void InitApi()
        {
            _dicApi["AddStatusEvent"] = AddStatusEvent;
            _dicApi["RemoveStatusEvent"] = RemoveStatusEvent;
            _dicApi["SelectedClipContent"] = SelectedClipContent;
            _dicApi["SelectedPreview"] = SelectedPreview;
            // The request entry binds to the private overload taking a RequestEntity; the internal
            // parameterless overload is the one other controllers call directly.
            _dicApi["ShowPreviewPlayer"] = ShowPreviewPlayer;
            _dicApi["UpdatePreviewEdit"] = UpdatePreviewEdit;
        }

        /// <summary>
        /// Holds one handler per module name; registering the same name again replaces the earlier
        /// handler.
        /// </summary>
        private Dictionary<string, Action<ModulesStatusEntity>> _dicModulesStatusEvent;
        private PreviewStatusController _previewStatusController;
        private EditStatusController _editStatusController;
        /// <summary>
        /// Set by the selection handlers and read later by the AfterGetBackground callbacks, so the
        /// value at the time the callback runs decides the view.
        /// </summary>
        private bool _showPreviewEdit;

        /// <summary>
        /// Resolved by name on every access; the as-cast yields null when the controller is missing
        /// or of another type.
        /// </summary>
        private PreviewMergeController PlayerMainPreview => GetController("Preview") as PreviewMergeController;
        private ProjectMergeController ProjectMerge => GetController("Project") as ProjectMergeController;
        private EditMergeController PreviewEditController => GetController("PreivewEdit") as EditMergeController;

        private ResponseEntity AddStatusEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            AddStatusEventEntity addStatusEventEntity = requestEntity.Data as AddStatusEventEntity;
            // Indexer assignment overwrites any handler already stored under this module name
            // instead of throwing as Dictionary.Add would.
            _dicModulesStatusEvent[addStatusEventEntity.Modules] = addStatusEventEntity.ModulesEvent;
            return response;
        }

        private ResponseEntity RemoveStatusEvent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            RemoveStatusEventEntity removeStatusEventEntity = requestEntity.Data as RemoveStatusEventEntity;
            // Removing a module name that was never registered is a no-op.
            _dicModulesStatusEvent.Remove(removeStatusEventEntity.Modules);
            return response;
        }

        private ResponseEntity SelectedClipContent(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            SelectedClipContentEntity selectedClipContentEntity = requestEntity.Data as SelectedClipContentEntity;
            var currentSelect = selectedClipContentEntity.SelectionElementList.FirstOrDefault();

            // Reset first so a request that fails the check below always ends in the player view;
            // the edit view needs exactly one selected element that is also in EditElementList,
            // e.g. selection [A] with edit list [A, B] gives true, while selection [A, B] gives
            // false.
            _showPreviewEdit = false;
            if (selectedClipContentEntity.SelectionElementList.Count == 1 && selectedClipContentEntity.EditElementList.Any() && 
                selectedClipContentEntity.EditElementList.Contains(currentSelect))
            {
                _showPreviewEdit = true;
            }

            // The view switch is deferred to AfterGetBackground, which reads _showPreviewEdit when
            // it runs; if PreviewEditController is missing, neither the refresh nor the view
            // switch happens.
            PreviewEditController?.UpdateEdit(new EditRequestEntity
            {
                Position = selectedClipContentEntity.CurrentPoint,
                EditElementList = selectedClipContentEntity.EditElementList,
                SelectionElementList = selectedClipContentEntity.SelectionElementList,
                AfterGetBackground = () =>
                {
                    if (_showPreviewEdit)
                    {
                        _previewStatusController.ShowPreviewEdit(PlayerMainPreview);
                    }
                    else
                    {
                        _previewStatusController.ShowPreviewPlayer(PlayerMainPreview);
                    }
                }
            });


            // The property panel refresh is optional and independent of the view switch above.
            if (selectedClipContentEntity.UpdateProperties)
            {
                _editStatusController.ShowEdit(selectedClipContentEntity.CurrentPoint, selectedClipContentEntity.SelectionElementList, selectedClipContentEntity.EditElementList);
            }

            return response;
        }

        private ResponseEntity SelectedPreview(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity { Code = 1 };
            SelectedPreviewEntity selectedPreviewEntity = requestEntity.Data as SelectedPreviewEntity;
            var currentSelect = selectedPreviewEntity.SelectItem;
            // A null SelectItem means nothing is selected and shows the player; otherwise the edit
            // view is shown immediately, without waiting on a background callback.
            if (currentSelect == null)
            {
                _showPreviewEdit = false;
                _previewStatusController.ShowPreviewPlayer(PlayerMainPreview);
            }
            else
            {
                _showPreviewEdit = true;
                _previewStatusController.ShowPreviewEdit(PlayerMainPreview);
            }
            // The list is built even when currentSelect is null, so ShowEdit and the project
            // controller then get a one-element list holding null; the same list serves as both
            // selection and edit list, at position 0.
            var list = new List<SelneTro.Models.Interfaces.ITimeLineItem>() { currentSelect };
            _editStatusController.ShowEdit(0, list, list);

            ProjectMerge?.SelectedPreview(list, false);

            return response;
        }

        private ResponseEntity UpdatePreviewEdit(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            UpdatePreviewEditEntity updatePreviewEditEntity = requestEntity.Data as UpdatePreviewEditEntity;
            var currentSelect = updatePreviewEditEntity.SelectionElementList.FirstOrDefault();
            // Same single-selection rule and deferred view switch as SelectedClipContent.
            _showPreviewEdit = false;
            if (updatePreviewEditEntity.SelectionElementList.Count == 1 && updatePreviewEditEntity.EditElementList.Any() &&
                updatePreviewEditEntity.EditElementList.Contains(currentSelect))
            {
                _showPreviewEdit = true;
            }
            PreviewEditController?.UpdateEdit(new EditRequestEntity
            {
                Position = updatePreviewEditEntity.CurrentPoint,
                EditElementList = updatePreviewEditEntity.EditElementList,
                SelectionElementList = updatePreviewEditEntity.SelectionElementList,
                AfterGetBackground = () =>
                {
                    if (_showPreviewEdit)
                    {
                        _previewStatusController.ShowPreviewEdit(PlayerMainPreview);
                    }
                    else
                    {
                        _previewStatusController.ShowPreviewPlayer(PlayerMainPreview);
                    }
                }
            });

            if (updatePreviewEditEntity.UpdateProperties)
            {
                _editStatusController.ShowEdit(updatePreviewEditEntity.CurrentPoint, updatePreviewEditEntity.SelectionElementList, updatePreviewEditEntity.EditElementList);
            }

            return response;
        }

        private ResponseEntity ShowPreviewPlayer(RequestEntity requestEntity)
        {
            ResponseEntity response = new ResponseEntity();
            response.Code = 1;
            _previewStatusController.ShowPreviewPlayer(PlayerMainPreview);
            return response;
        }

        /// <summary>
        /// Parameterless entry for other controllers; PreviewMergeController calls it before
        /// starting playback on the main preview.
        /// </summary>
        internal void ShowPreviewPlayer()
        {
            _previewStatusController.ShowPreviewPlayer(PlayerMainPreview);
        }

        private void OnModulesStatusEvent(ModulesStatusEntity modulesStatusEntity)
        {
            // Handlers run in dictionary enumeration order; a handler that adds or removes a
            // status event during this loop changes the dictionary mid-enumeration, which makes
            // the enumerator throw InvalidOperationException.
            foreach (var item in _dicModulesStatusEvent)
            {
                item.Value(modulesStatusEntity);
            }
        }
    }
}

/*
 * Decides whether the preview player or the preview editor is shown for the current selection, and
 * fans status changes out to subscribers. Subscribers register one callback per module key through
 * AddStatusEvent. The preview and edit status controllers report changes through
 * OnModulesStatusEvent, which calls every registered callback. The selection handlers compute
 * _showPreviewEdit and ask the "PreivewEdit" controller to update. They switch the preview mode
 * inside AfterGetBackground, which reads the field when it runs rather than when it is created.
 * Sibling controllers are looked up by route name on each access.
 */
using SelneTro.Bridge.FlowController.Common;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.EnumType;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.ModulesStatus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelneTro.Bridge.FlowController.SimpleTrack
{
    [RouteAttribute(Name = "ModulesStatus")]
    class ModulesStatusMergeController : BaseController
    {
        /// <summary>
        /// Maps a module key to its callback; a second AddStatusEvent for the same key replaces the
        /// first callback.
        /// </summary>
        private Dictionary<string, Action<ModulesStatusEntity>> _dicModulesStatusEvent;
        private PreviewStatusController _previewStatusController;
        private EditStatusController _editStatusController;
        /// <summary>
        /// Shared between selection requests and the deferred AfterGetBackground callbacks, so the
        /// most recent request decides which view a pending callback shows.
        /// </summary>
        private bool _showPreviewEdit;
        public ModulesStatusMergeController()
        {
            _dicModulesStatusEvent = new Dictionary<string, Action<ModulesStatusEntity>>();
            _previewStatusController = new PreviewStatusController(OnModulesStatusEvent);
            _editStatusController = new EditStatusController(OnModulesStatusEvent);
        }
        /// <summary>
        /// Private handlers are still routed, because Entry scans non-public instance methods.
        /// </summary>
        [RouteAttribute(Name = "AddStatusEvent")]
        private ResponseEntity AddStatusEvent(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            responseEntity.Code = 1;
            // With any other Data type, `as` yields null and the next line throws; Entry.CallApi
            // turns that into Code 500, as it does for a null Modules key.
            var entity = requestEntity.Data as AddStatusEventEntity;
            _dicModulesStatusEvent[entity.Modules] = entity.ModulesEvent;
            return responseEntity;
        }

        [RouteAttribute(Name = "RemoveStatusEvent")]
        private ResponseEntity RemoveStatusEvent(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            responseEntity.Code = 1;
            var entity = requestEntity.Data as RemoveStatusEventEntity;
            // Removing an unknown key does nothing, and Code is still 1.
            _dicModulesStatusEvent.Remove(entity.Modules);
            return responseEntity;
        }
        [RouteAttribute(Name = "SelectedClipContent")]
        private ResponseEntity SelectedClipContent(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            responseEntity.Code = 1;
            var entity = requestEntity.Data as SelectedClipContentEntity;
            ITimeLineItem playerItem = entity.SelectionElementList.FirstOrDefault();
            // The flag is reset first so a previous request's edit mode does not carry over.
            _showPreviewEdit = false;
            // Edit mode requires exactly one selected item that is also in the edit list. For
            // example, selection [A] with edit list [A,B] gives true, while selection [A,B] gives
            // false. An empty selection fails on Count.
            if (entity.SelectionElementList.Count == 1 && entity.EditElementList.Any() && entity.EditElementList.Contains(playerItem))
            {
                _showPreviewEdit = true;
            }
            // If no "PreivewEdit" controller is registered, ?. skips UpdateEdit, the callback
            // never runs, and the preview mode is left unchanged.
            PreviewEditController?.UpdateEdit(new EditRequestEntity()
            {
                Position = entity.CurrentPoint,
                EditElementList = entity.EditElementList,
                SelectionElementList = entity.SelectionElementList,
                AfterGetBackground = () =>
                {
                    if (_showPreviewEdit)
                    {
                        // Passes a delegate, so the player status is read whenever ShowPreviewEdit
                        // invokes it, not when this line runs.
                        _previewStatusController.ShowPreviewEdit(() => { return PlayerMainPreview.GetPlayerMainPreviewController().Status; });
                    }
                    else
                    {
                        _previewStatusController.ShowPreviewPlayer();
                    }
                }
            });
            // The property panel refresh is optional per request; the preview update above happens
            // regardless.
            if (entity.UpdateProperties)
            {
                _editStatusController.ShowEdit(entity.CurrentPoint, entity.SelectionElementList, entity.EditElementList);
            }
            return responseEntity;
        }
        [RouteAttribute(Name = "SelectedPreview")]
        private ResponseEntity SelectedPreview(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity() { Code = 1 };
            var entity = requestEntity.Data as SelectedPreviewEntity;

            ITimeLineItem playerItem = entity.SelectItem;
            // A null SelectItem switches back to the player; any item switches to edit mode
            // without checking an edit list.
            if (playerItem == null)
            {
                _showPreviewEdit = false;
                _previewStatusController.ShowPreviewPlayer();
            }
            else
            {
                _showPreviewEdit = true;
                _previewStatusController.ShowPreviewEdit(() => { return PlayerMainPreview.GetPlayerMainPreviewController().Status; });
            }
            // The list holds playerItem even when it is null, so ShowEdit and SelectedPreview then
            // receive the one-element list [null].
            var lstElement = new List<ITimeLineItem>() { playerItem };
            _editStatusController.ShowEdit(0, lstElement, lstElement);
            // This is skipped without error if no controller named "Project" is registered.
            ProjectMerge?.SelectedPreview(lstElement, false);
            return responseEntity;
        }

        [RouteAttribute(Name = "UpdatePreviewEdit")]
        private ResponseEntity UpdatePreviewEdit(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            responseEntity.Code = 1;
            var entity = requestEntity.Data as UpdatePreviewEditEntity;

            // Uses the same selection rule and flow as SelectedClipContent, applied to
            // UpdatePreviewEditEntity data.
            ITimeLineItem playerItem = entity.SelectionElementList.FirstOrDefault();
            _showPreviewEdit = false;
            if (entity.SelectionElementList.Count == 1 && entity.EditElementList.Any() && entity.EditElementList.Contains(playerItem))
            {
                _showPreviewEdit = true;
            }
            PreviewEditController?.UpdateEdit(new EditRequestEntity()
            {
                Position = entity.CurrentPoint,
                EditElementList = entity.EditElementList,
                SelectionElementList = entity.SelectionElementList,
                AfterGetBackground = () =>
                {
                    if (_showPreviewEdit)
                    {
                        _previewStatusController.ShowPreviewEdit(() => { return PlayerMainPreview.GetPlayerMainPreviewController().Status; });
                    }
                    else
                    {
                        _previewStatusController.ShowPreviewPlayer();
                    }
                }
            });
            if (entity.UpdateProperties)
            {
                _editStatusController.ShowEdit(entity.CurrentPoint, entity.SelectionElementList, entity.EditElementList);
            }
            return responseEntity;
        }

        [RouteAttribute(Name = "ShowPreviewPlayer")]
        private ResponseEntity ShowPreviewPlayer(RequestEntity requestEntity)
        {
            ResponseEntity responseEntity = new ResponseEntity();
            responseEntity.Code = 1;
            _previewStatusController.ShowPreviewPlayer();
            return responseEntity;
        }

        /// <summary>
        /// An in-process entry point with the same effect as the routed ShowPreviewPlayer, without
        /// building a request.
        /// </summary>
        internal void ShowPreviewPlayer()
        {
            _previewStatusController.ShowPreviewPlayer();
        }

        /// <summary>
        /// Enumerates the live dictionary, so a callback that adds or removes a subscription during
        /// this loop makes the enumerator throw.
        /// </summary>
        private void OnModulesStatusEvent(ModulesStatusEntity modulesStatusEntity)
        {
            foreach (var item in _dicModulesStatusEvent)
            {
                item.Value.Invoke(modulesStatusEntity);
            }
        }

        /// <summary>
        /// Null when "Preview" is unregistered or is not a PreviewMergeController.
        /// </summary>
        private PreviewMergeController PlayerMainPreview
        {
            get { return GetController("Preview") as PreviewMergeController; }
        }

        private ProjectMergeController ProjectMerge
        {
            get { return GetController("Project") as ProjectMergeController; }
        }

        private EditMergeController PreviewEditController
        {
            get { return GetController("PreivewEdit") as EditMergeController; }
        }
    }
}

/*
 * Routes material-library API calls to one MaterialController per resource type. The controllers
 * are built in the constructor and looked up by ResourceTypes. Every handler answers with Code 1.
 * Media requests go straight to the MediaController, which takes extra sort arguments; other
 * categories are first converted from MaterialCategoryType to ResourceTypes. Each of the eight
 * per-type controllers reports through OnMaterialEvent, which forwards to the callback stored by
 * SetMaterialEvent. Lost online materials are handled on a background task: it loads the
 * categories they need, signals config completion, downloads them and then signals the end of the
 * queue. Import and delete also mark the project changed through the Project controller.
 */
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Material;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Bridge.SingleFlow.Material.Audio;
using SelneTro.Bridge.SingleFlow.Material.Effect;
using SelneTro.Bridge.SingleFlow.Material.Filter;
using SelneTro.Bridge.SingleFlow.Material.Media;
using SelneTro.Bridge.SingleFlow.Material.Motion;
using SelneTro.Bridge.SingleFlow.Material.Text;
using SelneTro.Bridge.SingleFlow.Material.Transition;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.Bridge.MergeFlow
{
    class MaterialMergeController : BaseMergeController
    {
        /// <summary>
        /// Callback set by SetMaterialEvent. Events raised while it is still null are dropped by
        /// OnMaterialEvent.
        /// </summary>
        Action<MaterialEventEntity> _materialEvent;
        /// <summary>
        /// Keyed by the ResourceType each controller reports about itself. Dictionary.Add throws
        /// ArgumentException on a duplicate key, so no two controllers may report the same type.
        /// </summary>
        Dictionary<ResourceTypes, MaterialController> materialControllers;
        LostOnlineMaterialController _lostOnlineMaterialController;
        /// <summary>
        /// Last progress callback accepted by SetDownLoadProgressUp. It is only assigned when a
        /// controller exists for the requested type.
        /// </summary>
        Action<DownloadEventHandleModel> _downLoadProgressUpdate;

        public MaterialMergeController()
        {
            InitMaterialControllers();
        }

        void InitMaterialControllers()
        {
            materialControllers = new Dictionary<ResourceTypes, MaterialController>();
            MaterialController controller = new AnimationController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new FilterController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new MediaController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new MotionController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new TextController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new TransitionController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new EffectController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            controller = new AudioController(OnMaterialEvent);
            materialControllers.Add(controller.ResourceType, controller);

            // Kept outside the dictionary and given no event callback. Only
            // DownloadLostOnlineResources uses it.
            _lostOnlineMaterialController = new LostOnlineMaterialController();
        }

        /// <summary>
        /// Returns null for a type with no registered controller. Callers either null-check the
        /// result or narrow it with is or as.
        /// </summary>
        MaterialController GetMaterialController(ResourceTypes resourceTypes)
        {
            if (!materialControllers.ContainsKey(resourceTypes))
                return null;
            return materialControllers[resourceTypes];
        }

        public override void InitApi()
        {
            _dicApi["SetMaterialEvent"] = SetMaterialEvent;
            _dicApi["SaveMaterial"] = SaveMaterial;
            _dicApi["Download"] = Download;
            _dicApi["LoadCategory"] = LoadCategory;
            _dicApi["SetDownLoadProgressUp"] = SetDownLoadProgressUp;
            _dicApi["LoadCategoryItems"] = LoadCategoryItems;
            _dicApi["FilterImportMaterial"] = FilterImportMaterial;
            _dicApi["ImportMaterial"] = ImportMaterial;
            _dicApi["DeleteMaterial"] = DeleteMaterial;
            _dicApi["Search"] = Search;
            _dicApi["Sort"] = Sort;

            _dicApi["DownloadLostOnlineResources"] = DownloadLostOnlineResources;
        }

        /// <summary>
        /// This indirection lets the controllers be built before any callback is known. A later
        /// SetMaterialEvent call replaces the target without rebuilding them.
        /// </summary>
        void OnMaterialEvent(MaterialEventEntity eventEntity)
        {
            _materialEvent?.Invoke(eventEntity);
        }

        /// <summary>
        /// Only the Media controller saves materials. If it is missing or not a MediaController,
        /// nothing is saved, yet the response still carries Code 1.
        /// </summary>
        ResponseEntity SaveMaterial(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var materials = requestEntity.Data as List<MaterialModel>;
            if (GetMaterialController(ResourceTypes.Media) is MediaController mediaController)
            {
                mediaController.SaveMaterial(materials);
            }
            return resEntity;
        }

        ResponseEntity SetMaterialEvent(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var setMaterialEventEntity = requestEntity.Data as SetMaterialEventEntity;
            _materialEvent = setMaterialEventEntity.MaterialEvent;
            return resEntity;
        }

        /// <summary>
        /// Requests for a type with no controller are ignored. MultipleDownloadAsync is not
        /// awaited, so the response returns before downloads finish.
        /// </summary>
        ResponseEntity Download(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var materialDownloadEntity = requestEntity.Data as MaterialDownloadEntity;
            var materialController = GetMaterialController(materialDownloadEntity.Type);
            if (materialController != null)
            {
                materialController.MultipleDownloadAsync(materialDownloadEntity.DnldItems);
            }
            return resEntity;
        }

        /// <summary>
        /// The callback is stored here and also handed to the type's controller; for an unknown
        /// type, neither is changed.
        /// </summary>
        ResponseEntity SetDownLoadProgressUp(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var model = requestEntity.Data as DownLoadProgressUpdateSetingEntity;
            var materialController = GetMaterialController(model.Type);
            if (materialController != null)
            {
                _downLoadProgressUpdate = model.DownLoadProgressUpdate;
                materialController.SetDownLoadProgressUpdate(model.DownLoadProgressUpdate);
            }
            return resEntity;
        }

        ResponseEntity LoadCategory(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as LoadCategoryEntity;
            // Media has no category load here; the request returns without doing anything.
            if (model.Type == MaterialCategoryType.Media)
            {
                return resEntity;
            }
            // Called without await, so the response can return while the category is still
            // loading.
            LoadCategory(model.Type);

            return resEntity;
        }

        /// <summary>
        /// Maps the category to its resource type and loads that controller's categories.
        /// Categories with no mapping resolve to default(ResourceTypes) before the lookup.
        /// </summary>
        async Task LoadCategory(MaterialCategoryType type)
        {
            var categoryType = ConvertCategoryToResourceType(type);
            var materialController = GetMaterialController(categoryType);
            if (materialController != null)
            {
                await materialController.LoadCategory();
            }
        }

        ResponseEntity LoadCategoryItems(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as LoadCategoryItemsEntity;
            // Media takes the sort field and direction as well; other types receive only the
            // category name.
            if (model.Type == MaterialCategoryType.Media)
            {
                (GetMaterialController(ResourceTypes.Media) as MediaController)?.LoadCategoryItems(model.CategoryName, model.SortField, model.SortWay);
                return resEntity;
            }
            var categoryType = ConvertCategoryToResourceType(model.Type);
            var materialController = GetMaterialController(categoryType);
            if (materialController != null)
            {
                materialController.LoadCategoryItems(model.CategoryName);
            }

            return resEntity;
        }

        /// <summary>
        /// Returns Code 1 at once, and the work runs on a thread-pool task. When Data is not a
        /// LostOnlineMaterialDownloadEntity, no task is started.
        /// </summary>
        private ResponseEntity DownloadLostOnlineResources(RequestEntity requestEntity)
        {
            var resEntity = new ResponseEntity();
            resEntity.Code = 1;
            var data = requestEntity.Data;
            var entity = data as LostOnlineMaterialDownloadEntity;
            if (entity != null)
            {
                Task.Run(async () =>
                {
                    try
                    {
                    // Categories for every material type in the list are loaded before any
                    // download begins.
                    await DoLoadCategory(entity.LostOnlineMaterials);
                    // Runs after the category loads and before the cancellation check, so it fires
                    // even when the token is already cancelled.
                    entity.ConfigDownloadCompletionHandle.Invoke();
                    // Checked once before downloading. If cancellation is requested during the
                    // download, the resulting OperationCanceledException is caught and ignored
                    // below.
                    if (!entity.Token.IsCancellationRequested)
                    {
                        await _lostOnlineMaterialController.Download(
                            entity.LostOnlineMaterials,
                         entity.DownloadEventHandle,
                         DownloadLostOnlineResourcesHandle,
                         entity.Token);
                    }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                    // Runs whether or not the download was skipped, cancelled or failed, so the
                    // caller always hears that the queue has ended.
                    entity.DownloadQueueCompletionHandle?.Invoke();
                    }
                });
            }

            return resEntity;
        }

        /// <summary>
        /// Handles each per-item event from the lost-material download. It forwards the event to
        /// the progress callback of that type's controller and, once the item is downloaded, loads
        /// its resource. Events for types with no controller are dropped.
        /// </summary>
        private void DownloadLostOnlineResourcesHandle(DownloadEventHandleModel model)
        {
            var materialController = GetMaterialController(model.ResourceType);
            if (materialController == null) return;
            materialController.GetDownLoadProgressUpdate()
                .Invoke(model);
            if (model.MaterialModel.IsDownload)
            {
                materialController.LoadMaterialResource(model.MaterialModel);
            }
        }

        /// <summary>
        /// Distinct loads each category once, however many materials share its type. For example,
        /// three Text materials and one Audio material produce one Text load, then one Audio load,
        /// in first-seen order. Each load is awaited before the next starts.
        /// </summary>
        private async Task DoLoadCategory(List<MaterialModel> lostOnlineMaterials)
        {
            var materialTypes = lostOnlineMaterials.Select(t=>t._Type).Distinct();
            foreach(var materialType in materialTypes)
            {
                var materialCategoryType = MaterialCategoryType.Unknown;
                // A MaterialType with no case below stays Unknown and is skipped by the check
                // after the switch.
                switch (materialType)
                {
                    case MaterialType.Animation:
                        materialCategoryType = MaterialCategoryType.Animation;
                        break;
                    case MaterialType.Effect:
                        materialCategoryType = MaterialCategoryType.Effect;
                        break;
                    // FFAudio materials belong to the Audio category.
                    case MaterialType.FFAudio:
                        materialCategoryType = MaterialCategoryType.Audio;
                        break;
                    case MaterialType.Motion:
                        materialCategoryType = MaterialCategoryType.Motion;
                        break;
                    case MaterialType.Text:
                        materialCategoryType = MaterialCategoryType.Text;
                        break;
                    case MaterialType.Transition:
                        materialCategoryType = MaterialCategoryType.Transition;
                        break;
                    case MaterialType.VisualEffect:
                        materialCategoryType = MaterialCategoryType.VisualEffect;
                        break;
                }
                if(materialCategoryType != MaterialCategoryType.Unknown)
                {
                    await LoadCategory(materialCategoryType);
                }
            }    
            
        }

        /// <summary>
        /// Any category without a case, such as Unknown, returns default(ResourceTypes), and
        /// GetMaterialController then looks up that value.
        /// </summary>
        ResourceTypes ConvertCategoryToResourceType(MaterialCategoryType categoryType)
        {
            ResourceTypes type = default(ResourceTypes);
            switch (categoryType)
            {
                case MaterialCategoryType.Media:
                    type = ResourceTypes.Media;
                    break;
                case MaterialCategoryType.Transition:
                    type = ResourceTypes.Transition;
                    break;
                case MaterialCategoryType.Effect:
                    type = ResourceTypes.Effect;
                    break;
                case MaterialCategoryType.Motion:
                    type = ResourceTypes.Motion;
                    break;
                case MaterialCategoryType.Text:
                    type = ResourceTypes.Text;
                    break;
                case MaterialCategoryType.Animation:
                    type = ResourceTypes.Animation;
                    break;
                case MaterialCategoryType.VisualEffect:
                    type = ResourceTypes.VisualEffect;
                    break;
                case MaterialCategoryType.Audio:
                    type = ResourceTypes.Audio;
                    break;
                default:
                    break;
            }
            return type;
        }

        /// <summary>
        /// Data is null when no MediaController is registered.
        /// </summary>
        ResponseEntity FilterImportMaterial(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1};
            var model = requestEntity.Data as List<string>;
            resEntity.Data = (GetMaterialController(ResourceTypes.Media) as MediaController)?.FilterImportMaterial(model);
            return resEntity;
        }

        ResponseEntity ImportMaterial(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as MaterialModel;
            if (GetMaterialController(ResourceTypes.Media) is MediaController controller)
            {
                resEntity.Data = controller.ImportMaterial(model);
            }
            // The project is marked changed even when no MediaController was found to import into.
            ProjectMergeController?.SetProjectChanged();
            return resEntity;
        }

        ResponseEntity DeleteMaterial(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as MaterialDeleteEntity;
            if(GetMaterialController(ResourceTypes.Media) is MediaController controller)
            {
                controller.DeleteMaterial(model.Materials);
            }
            // As with import, the project is flagged changed whether or not a MediaController
            // handled the delete.
            ProjectMergeController?.SetProjectChanged();
            return resEntity;
        }

        ResponseEntity Search(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as MaterialSearchEntity;
            // Media searches carry sort settings; other types pass only the search text to their
            // controller.
            if (model.Type == MaterialCategoryType.Media)
            {
                (GetMaterialController(ResourceTypes.Media) as MediaController)?.Search(model.SearchContent, model.SortField, model.SortWay);
                return resEntity;
            }
            var categoryType = ConvertCategoryToResourceType(model.Type);
            var materialController = GetMaterialController(categoryType);
            if (materialController != null)
            {
                materialController.Search(model.SearchContent);
            }

        return resEntity;
        }

        /// <summary>
        /// Only Media supports sorting; requests for any other type return Code 1 without effect.
        /// </summary>
        ResponseEntity Sort(RequestEntity requestEntity)
        {
            ResponseEntity resEntity = new ResponseEntity() { Code = 1 };
            var model = requestEntity.Data as MaterialSortEntity;
            if(model.Type == MaterialCategoryType.Media)
            {
                (GetMaterialController(ResourceTypes.Media) as MediaController)?.Sort(model.SortField, model.SortWay);
            }

            return resEntity;
        }

        /// <summary>
        /// Media-only helpers for other controllers in the assembly. Unlike the API handlers, they
        /// return plain values rather than a ResponseEntity.
        /// </summary>
        internal void NotifyMaterialSelectCounter(MaterialModel materialModel, bool add) 
        {
            (GetMaterialController(ResourceTypes.Media) as MediaController).NotifyMaterialSelectCounter(materialModel, add);
        }

        internal async Task RestExtMaterial(List<MaterialModel> materials)
        {
            await(GetMaterialController(ResourceTypes.Media) as MediaController)?.RestExtMaterial(materials);
        }

        internal List<MaterialModel> GetAllMediaExtMaterial()
        {
           return (GetMaterialController(ResourceTypes.Media) as MediaController).GetAllMediaExtMaterial();
        }

        /// <summary>
        /// Resolved by name on each access. It is null when nothing of this type is registered as
        /// "Project", and the callers' null-conditional then skips the change flag.
        /// </summary>
        ProjectMergeController ProjectMergeController => GetController("Project") as ProjectMergeController;
    }
}

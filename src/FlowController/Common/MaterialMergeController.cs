/*
 * Routes requests on the "Material" route to one material controller per resource type, each
 * created at construction and stored in a dictionary keyed by the type that controller reports.
 * Local media requests go to the controller registered under ResourceTypes.Material, cast to
 * MediaController. Online category requests are first mapped from MaterialCategoryType to
 * ResourceTypes by ConvertCategoryToResourceType. Every sub-controller reports back through
 * OnMaterialEvent, which passes events to the bubble-text handler or the general handler,
 * whichever SetBubbleTextMaterialEvent or SetMaterialEvent has registered. Missing online
 * resources are handled on a background task: their categories are loaded first, then
 * LostOnlineMaterialController downloads them and reports progress through
 * DownloadLostOnlineResourcesHandle.
 */
using SelneTro.Bridge.FlowController.SimpleTrack;
using SelneTro.Clog;
using SelneTro.Models;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using SelneTro.Bridge.Models;
using SelneTro.Bridge.SingleFlow.Material;
using SelneTro.Bridge.SingleFlow.Material.Animation;
using SelneTro.Bridge.SingleFlow.Material.Audio;
using SelneTro.Bridge.SingleFlow.Material.BubbleText;
using SelneTro.Bridge.SingleFlow.Material.Effect;
using SelneTro.Bridge.SingleFlow.Material.Filter;
using SelneTro.Bridge.SingleFlow.Material.Media;
using SelneTro.Bridge.SingleFlow.Material.Motion;
using SelneTro.Bridge.SingleFlow.Material.Text;
using SelneTro.Bridge.SingleFlow.Material.Transition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.Bridge.FlowController.Common
{
    [Route(Name = "Material")]
    class MaterialMergeController : BaseController
    {
        #region 字段
        /// <summary>
        /// Both handlers stay null until their Set route is called, and OnMaterialEvent invokes
        /// them with ?., so events raised before registration are dropped.
        /// </summary>
        Action<MaterialEventEntity> _materialEvent;
        Action<MaterialEventEntity> _materialBubbleTextEvent;
        /// <summary>
        /// Keyed by each controller's own ResourceType property; Dictionary.Add throws
        /// ArgumentException if two controllers report the same type, so the constructor would
        /// fail.
        /// </summary>
        Dictionary<ResourceTypes, MaterialController> materialControllers;
        LostOnlineMaterialController _lostOnlineMaterialController;
        Action<DownloadEventHandleModel> _downLoadProgressUpdate;
        #endregion
        #region 属性

        /// <summary>
        /// Looked up again on every access; the as cast yields null if no "Project" controller is
        /// found or it is another type, so callers use ?. on it.
        /// </summary>
        SimpleTrack.ProjectMergeController ProjectMergeController
        {
            get { return GetController("Project") as SimpleTrack.ProjectMergeController; }
        }
        #endregion

        public MaterialMergeController()
        {
            // The dictionary must be filled before any route handler runs, because every handler
            // looks its sub-controller up in it.
            InitMaterialControllers();
        }

        #region 初始化
        void InitMaterialControllers()
        {
            materialControllers = new Dictionary<ResourceTypes, MaterialController>();
            // Every sub-controller gets the same OnMaterialEvent callback, so their events all
            // pass through the bubble-text check before reaching a handler.
            var animationController = new AnimationController(OnMaterialEvent);
            materialControllers.Add(animationController.ResourceType, animationController);
            var filterController = new FilterController(OnMaterialEvent);
            materialControllers.Add(filterController.ResourceType, filterController);
            var mediaController = new MediaController(OnMaterialEvent);
            materialControllers.Add(mediaController.ResourceType, mediaController);
            var motionController = new MotionController(OnMaterialEvent);
            materialControllers.Add(motionController.ResourceType, motionController);
            var textController = new TextController(OnMaterialEvent);
            materialControllers.Add(textController.ResourceType, textController);
            var transitionController = new TransitionController(OnMaterialEvent);
            materialControllers.Add(transitionController.ResourceType, transitionController);
            var effectController = new EffectController(OnMaterialEvent);
            materialControllers.Add(effectController.ResourceType, effectController);
            var audioController = new AudioController(OnMaterialEvent);
            materialControllers.Add(audioController.ResourceType, audioController);
            var bubbleTextController = new BubbleTextController(OnMaterialEvent);
            materialControllers.Add(bubbleTextController.ResourceType, bubbleTextController);

            _lostOnlineMaterialController = new LostOnlineMaterialController();
        }
        /// <summary>
        /// Returns null rather than throwing for an unregistered type, such as
        /// ResourceTypes.Unknown from ConvertCategoryToResourceType; callers check for null or use
        /// ?.
        /// </summary>
        MaterialController GetMaterialController(ResourceTypes resourceTypes)
        {
            if (!materialControllers.ContainsKey(resourceTypes))
            {
                return null;
            }
            return materialControllers[resourceTypes];
        }
        #endregion

        #region 事件Id:500xx

        /// <summary>
        /// Bubble-text events go only to the bubble-text handler and never also to the general one,
        /// so the two listeners see separate streams.
        /// </summary>
        void OnMaterialEvent(MaterialEventEntity eventEntity)
        {
            //泡泡字幕素材区分出来
            if (eventEntity.Type == MaterialCategoryType.BubbleText)
            {
                _materialBubbleTextEvent?.Invoke(eventEntity);
                return;
            }
            _materialEvent?.Invoke(eventEntity);
        }

        /// <summary>
        /// The request is ignored; a new OnlineMaterialTypeController is created for each call, and
        /// Code is set to the literal 1 rather than ResponseCode.success.
        /// </summary>
        [Route(Name = "LoadOnlineMaterialType")]
        ResponseEntity LoadOnlineMaterialType(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity()
            {
                Code = 1,
                Data = new OnlineMaterialTypeController().LoadOnlineMaterialType()
            };
            return result;
        }


        [Route(Name = "SaveMaterial")]
        ResponseEntity SaveMaterial(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            // If Data is not a List<MaterialModel>, the as cast gives null, and that null is
            // passed to SaveMaterial as is.
            var materials = requestEntity.Data as List<MaterialModel>;
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            mediaController?.SaveMaterial(materials);
            return result;
        }

        [Route(Name = "SetMaterialEvent")]
        ResponseEntity SetMaterialEvent(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            var setMaterialEventEntity = requestEntity.Data as SetMaterialEventEntity;
            // Assignment replaces any handler set earlier rather than adding to it; Data of
            // another type makes the cast null and this line throw NullReferenceException.
            _materialEvent = setMaterialEventEntity.MaterialEvent;
            return result;
        }

        [Route(Name = "SetBubbleTextMaterialEvent")]
        ResponseEntity SetBubbleTextMaterialEvent(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            var eventEntity = requestEntity.Data as SetMaterialEventEntity;
            // Replaces any earlier bubble-text handler; the same null rule as SetMaterialEvent
            // applies to Data of another type.
            _materialBubbleTextEvent = eventEntity.MaterialEvent;
            return result;
        }

        [Route(Name = "Download")]
        ResponseEntity Download(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            var downloadEntity = requestEntity.Data as MaterialDownloadEntity;
            // DnldItems go to the controller registered for the requested resource type; an
            // unregistered type is skipped and the response still reports success.
            var materialController = GetMaterialController(downloadEntity.Type);
            // The call's result is not awaited or checked, so the response reports success
            // whatever the download does.
            materialController?.MultipleDownloadAsync(downloadEntity.DnldItems);
            return result;
        }

        [Route(Name = "SetDownLoadProgressUp")]
        ResponseEntity SetDownLoadProgressUp(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            var downLoadProgressUpdateSetingEntity = requestEntity.Data as DownLoadProgressUpdateSetingEntity;
            var materialController = GetMaterialController(downLoadProgressUpdateSetingEntity.Type);
            // The handler is stored and passed on only when a controller exists for the type, so
            // for an unknown type nothing changes even though success is returned.
            if (materialController != null)
            {
                _downLoadProgressUpdate = downLoadProgressUpdateSetingEntity.DownLoadProgressUpdate;
                materialController?.SetDownLoadProgressUpdate(downLoadProgressUpdateSetingEntity.DownLoadProgressUpdate);
            }

            return result;
        }

        [Route(Name = "LoadCategory")]
        ResponseEntity LoadCategory(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as LoadCategoryEntity;
            // Local media has no category list to load, so the request returns at once.
            if (entity.Type == MaterialCategoryType.LocalMedia)
            {
                return result;
            }
            // The Task is not awaited, so the response returns before the category finishes
            // loading, and errors from the load are not seen here.
            LoadCategory(entity.Type);
            return result;
        }

        /// <summary>
        /// Example: MaterialCategoryType.Text maps to ResourceTypes.Font, and the controller
        /// registered under Font loads its categories; a type that maps to Unknown or to no
        /// registered controller is skipped.
        /// </summary>
        async Task LoadCategory(MaterialCategoryType type)
        {
            var resourceType = ConvertCategoryToResourceType(type);
            var materialController = GetMaterialController(resourceType);

            if (materialController != null)
            {
                await materialController.LoadCategory();
            }
        }

        [Route(Name = "LoadCategoryItems")]
        ResponseEntity LoadCategoryItems(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as LoadCategoryItemsEntity;

            //加载本地素材
            if (entity.Type == MaterialCategoryType.LocalMedia)
            {
                var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
                // Local items take the sort field and direction; online items below are loaded by
                // category name only.
                mediaController?.LoadCategoryItems(entity.CategoryName, entity.SortField, entity.SortWay);
                return result;
            }

            //加载线上素材
            var type = ConvertCategoryToResourceType(entity.Type);
            var materialController = GetMaterialController(type);
            if (materialController != null)
            {
                materialController.LoadCategoryItems(entity.CategoryName);
            }
            return result;
        }

        /// <summary>
        /// 查找和下载需要下载的线上资源，只调用一次。
        /// </summary>
        /// <param name="requestEntity"></param>
        /// <returns></returns>
        [Route(Name = "DownloadLostOnlineResources")]
        ResponseEntity DownloadLostOnlineResources(RequestEntity requestEntity)
        {
            // Success is returned at once; the work runs on the thread pool, and a null or
            // mistyped Data starts nothing.
            ResponseEntity result = new ResponseEntity();
            result.Code = (int)ResponseCode.success;
            var entity = requestEntity.Data as LostOnlineMaterialDownloadEntity;
            if (entity != null)
            {
                //开始处理下载资源
                Task.Run(async () =>
                {
                    //加载下载素材对应的分类
                    await DoLoadCategory(entity.LostOnlineMaterials);
                    //查询下载素材对应的分类下载状态
                    entity.ConfigDownloadCompletionHandle.Invoke();
                    //下载任务
                    if (!entity.Token.IsCancellationRequested)
                    {
                        // DownloadLostOnlineResourcesHandle is passed in as the per-item callback,
                        // which routes each progress report back to the matching sub-controller.
                        await _lostOnlineMaterialController.Download(entity.LostOnlineMaterials,
                        entity.DownloadEventHandle, DownloadLostOnlineResourcesHandle, entity.Token);
                    }
                    //下载结束
                    entity.DownloadQueueCompletionHandle?.Invoke();
                });
            }
            return result;
        }

        /// <summary>
        /// Reports for a resource type with no registered controller are dropped. Otherwise the UI
        /// progress handler held by that controller, set earlier through SetDownLoadProgressUp, is
        /// called first, and once the item is downloaded its resource is loaded into the
        /// controller.
        /// </summary>
        void DownloadLostOnlineResourcesHandle(DownloadEventHandleModel model)
        {
            var materialController = GetMaterialController(model.ResourceType);
            if (materialController == null)
                return;
            //回调ui接口
            materialController.GetDownLoadProgressUpdate()?.Invoke(model);
            //加载分类本地素材资源
            if (model.MaterialModel.IsDownload)
            {
                materialController.LoadMaterialResource(model);
            }
        }

        /// <summary>
        /// Distinct makes each material type trigger one category load: two Font items and one
        /// Music item give the types Font and Music, which map to Text and Music, so LoadCategory
        /// runs twice, one call after the other.
        /// </summary>
        private async Task DoLoadCategory(List<MaterialModel> lostOnlineMaterials)
        {
            //查询系统的素材类型
            var types = lostOnlineMaterials.Select(t => t._Type).Distinct();
            //加载素材的分类
            foreach (var type in types)
            {
                // Types not listed in the switch, including any effect type, stay None and are
                // skipped below.
                var categoryType = MaterialCategoryType.None;
                switch (type)
                {
                    case MaterialType.Animation://动画素材
                        categoryType = MaterialCategoryType.Animation;
                        break;
                    case MaterialType.Filter://滤镜素材
                        categoryType = MaterialCategoryType.Filter;
                        break;
                    case MaterialType.Font://字体素材
                        categoryType = MaterialCategoryType.Text;
                        break;
                    case MaterialType.Motion://动态贴纸素材
                        categoryType = MaterialCategoryType.Motion;
                        break;
                    case MaterialType.Music://音乐素材
                        categoryType = MaterialCategoryType.Music;
                        break;
                    case MaterialType.PCM://配音素材
                        categoryType = MaterialCategoryType.Microphone;
                        break;
                    case MaterialType.Transition://转场素材类型
                        categoryType = MaterialCategoryType.Transition;
                        break;
                    case MaterialType.BubbleText://泡泡字幕素材
                        categoryType = MaterialCategoryType.BubbleText;
                        break;
                    default:
                        break;
                }

                if (categoryType != MaterialCategoryType.None)
                {
                    await LoadCategory(categoryType);
                }
            }

        }

        /// <summary>
        /// Effect maps to ResourceTypes.clip, Microphone to PCM, and Text to Font; any category not
        /// listed, such as None, gives Unknown, which finds no controller unless one reports
        /// Unknown as its ResourceType.
        /// </summary>
        internal static ResourceTypes ConvertCategoryToResourceType(MaterialCategoryType categoryType)
        {
            ResourceTypes resourceType = ResourceTypes.Unknown;
            switch (categoryType)
            {
                case MaterialCategoryType.LocalMedia:
                    resourceType = ResourceTypes.Material;
                    break;
                case MaterialCategoryType.Text:
                    resourceType = ResourceTypes.Font;
                    break;
                case MaterialCategoryType.Motion:
                    resourceType = ResourceTypes.Motion;
                    break;
                case MaterialCategoryType.Music:
                    resourceType = ResourceTypes.Music;
                    break;
                case MaterialCategoryType.Animation:
                    resourceType = ResourceTypes.Animation;
                    break;
                case MaterialCategoryType.Filter:
                    resourceType = ResourceTypes.Filter;
                    break;
                case MaterialCategoryType.Effect:
                    resourceType = ResourceTypes.clip;
                    break;
                case MaterialCategoryType.Microphone:
                    resourceType = ResourceTypes.PCM;
                    break;
                case MaterialCategoryType.Transition:
                    resourceType = ResourceTypes.Transition;
                    break;
                case MaterialCategoryType.BubbleText:
                    resourceType = ResourceTypes.BubbleText;
                    break;
            }

            return resourceType;
        }

        [Route(Name = "FilterImportMaterial")]
        ResponseEntity FilterImportMaterial(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as List<string>;
            // Data is null in the response when no MediaController is registered under
            // ResourceTypes.Material.
            result.Data = (GetMaterialController(ResourceTypes.Material) as MediaController)?.FilterImportMaterial(entity);
            return result;
        }

        [Route(Name = "ImportMaterial")]
        ResponseEntity ImportMaterial(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as MaterialModel;
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            // With no MediaController registered, Data stays null, yet the project is still marked
            // as changed below.
            if (mediaController != null)
            {
                result.Data = mediaController.ImportMaterial(entity);
            }
            //设置工程为修改状态
            ProjectMergeController?.SetProjectChanged();
            return result;
        }

        [Route(Name = "DeleteMaterial")]
        ResponseEntity DeleteMaterial(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as MaterialDeleteEntity;
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            if (mediaController != null)
            {
                // Data that is not a MaterialDeleteEntity makes entity null, so reading Materials
                // here throws NullReferenceException.
                mediaController.DeleteMaterial(entity.Materials);
            }
            //修改工程状态
            ProjectMergeController?.SetProjectChanged();
            return result;
        }

        [Route(Name = "Search")]
        ResponseEntity Search(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as MaterialSearchEntity;
            if (entity.Type == MaterialCategoryType.LocalMedia)
            {
                var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
                // Local search also takes the sort field and direction; online search below passes
                // only the search text.
                mediaController?.Search(entity.SearchContent, entity.SortField, entity.SortWay);
                return result;
            }
            var type = ConvertCategoryToResourceType(entity.Type);
            var materialController = GetMaterialController(type);
            if (materialController != null)
            {
                materialController.Search(entity.SearchContent);
            }
            return result;
        }

        [Route(Name = "Sort")]
        ResponseEntity Sort(RequestEntity requestEntity)
        {
            ResponseEntity result = new ResponseEntity() { Code = (int)ResponseCode.success };
            var entity = requestEntity.Data as MaterialSortEntity;
            // Only local media can be sorted; any other category returns success without doing
            // anything.
            if (entity.Type == MaterialCategoryType.LocalMedia)
            {
                var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
                if (mediaController == null)
                    return result;
                mediaController.Sort(entity.SortField, entity.SortWay);
            }
            return result;
        }

        #endregion

        #region 业务逻辑处理

        internal void NotifyMaterialSelectCounter(MaterialModel materialModel, bool add)
        {
            // The cast result is used without a null check, so this method relies on a
            // MediaController being registered under ResourceTypes.Material.
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            mediaController.NotifyMaterialSelectCounter(materialModel, add);
        }

        internal async Task RestExtMaterial(List<MaterialModel> materials)
        {
            // Resets extension materials through the media controller, which is looked up the same
            // way as in the route handlers.
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            await mediaController?.RestExtMaterial(materials);
        }

        //获得扩展素材
        internal List<MaterialModel> GetAllMediaExtMaterial()
        {
            // Same lookup as NotifyMaterialSelectCounter; the list returned is whatever the media
            // controller gives back.
            var mediaController = GetMaterialController(ResourceTypes.Material) as MediaController;
            return mediaController.GetAllMediaExtMaterial();
        }
        #endregion
    }
}

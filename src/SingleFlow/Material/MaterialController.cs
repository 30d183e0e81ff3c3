/*
 * Base class for material panel controllers. It resolves the logger, elements service and
 * analytics service from the application, owns the material and category lists that subclasses
 * fill, and runs downloads for MaterialModelProxy items. MultipleDownloadAsync splits a request
 * into groups, and BatchDownloadAsync starts one group's downloads together and waits for them
 * all. DownLoadAsync drives each item through the elements service and pushes progress through the
 * single callback set by SetDownLoadProgressUpdate. After a successful download the resource path
 * is resolved again and the result is copied to every other list entry sharing the material's ID.
 * The virtual load and search members do nothing here and are overridden per material type.
 */
using SelneTro.Bridge;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager;
using SelneTro.ElementsManager.ITF;
using SelneTro.GAService.ITF;
using SelneTro.GAService.Models;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.CustomerListBoxModel;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Material
{
    internal class MaterialController : IDisposable
    {
        protected ILog _logger;
        protected IElementsService _elementsService;
        protected Common.WebService.IWebService _webService;
        protected IGAService _gAService;
        private List<MaterialModel> _lstSysMaterial;
        private List<ICategory> _lstSysCategory;
        /// <summary>
        /// Single subscriber for progress updates. Setting it again replaces the earlier one, and
        /// null turns reporting off.
        /// </summary>
        private Action<DownloadEventHandleModel> downLoadProgressUpdate;

        protected List<MaterialModel> LstSysMaterial
        {
            get
            {
                return _lstSysMaterial;
            }
            set
            {
                _lstSysMaterial = value;
            }
        }

        protected List<ICategory> LstSysCategory
        {
            get
            {
                return _lstSysCategory;
            }
            set
            {
                _lstSysCategory = value;
            }
        }

        //全部分类
        protected string eq = "All";

        public MaterialController()
        {
            _logger = Application.Current.GetService<ILog>();
            _elementsService = Application.Current.GetService<IElementsService>();
            _gAService=Application.Current.GetService<IGAService>();
            _webService = new Common.WebService.HttpWebService(_logger);
        }

        /// <summary>
        /// Set by subclasses. It tags every progress update and is passed to the elements service
        /// when resource paths are resolved.
        /// </summary>
        public ResourceTypes ResourceType { get; protected set; }
        public Models.MaterialCategoryType CategoryType { get; protected set; }

        protected void RecodeSearch()
        {
            _gAService?.RecordBehavior(new MaterialSearch());
        }

        protected void RecodeSort(string sortByName)
        {
            _gAService?.RecordBehavior(new MaterialSort(sortByName));
        }

        /// <summary>
        /// 设置下载进度更新
        /// </summary>
        /// <param name="action"></param>
        public void SetDownLoadProgressUpdate(Action<DownloadEventHandleModel> action)
        {
            this.downLoadProgressUpdate = action;
        }

        /// <summary>
        /// 获取下载进度的方法
        /// </summary>
        /// <returns></returns>
        public Action<DownloadEventHandleModel> GetDownLoadProgressUpdate()
        {
            return this.downLoadProgressUpdate;
        }

        /// <summary>
        /// 下载进度更新
        /// </summary>
        /// <param name="materialModel"></param>
        /// <param name="total"></param>
        /// <param name="progressValue"></param>
        private void OnDownLoadProgressUpdate(MaterialModelProxy materialModel, int total, int progressValue)
        {
            // Nothing is built when no callback is set. The update takes its flags from the
            // proxy's current state, and the total argument is not read.
            if (this.downLoadProgressUpdate == null) return;
            var downloadEventHandleModel = new DownloadEventHandleModel()
            {
                MaterialModel = materialModel.RealData,
                IsDownload = materialModel.IsDownload,
                IsDownloading = materialModel.IsDownloading,
                ProgressValue = progressValue,
                ResourceType = ResourceType
            };
            this.downLoadProgressUpdate(downloadEventHandleModel);
        }

        /// <summary>
        /// 加载类别
        /// </summary>
        /// <returns></returns>
        public virtual async Task LoadCategory()
        {
            await Task.FromResult(false);
        }

        public virtual void Search(string searchContent)
        {
        }

        public virtual void Search(string searchContent, string sortField, string sortWay)
        {
        }

        public virtual void LoadCategoryItems(string categoryName)
        {
        }

        public virtual void LoadCategoryItems(string categoryName, string sortField, string sortWay)
        {
        }

        /// <summary>
        /// 批量下载
        /// </summary>
        /// <param name="toDnldItems"></param>
        /// <returns></returns>
        public Task MultipleDownloadAsync(List<MaterialModelProxy> toDnldItems)
        {
            // Null or empty input returns null instead of a Task.
            if (toDnldItems == null || toDnldItems.Count == 0)
            {
                return null;
            }
            int count = toDnldItems.Count;
            int oneGroupItemsCount = 6;
            // The grouping runs on a thread-pool thread because BatchDownloadAsync blocks in
            // Task.WaitAll. The returned task finishes after the last group.
            return Task.Run(async () =>
            {
                List<MaterialModelProxy> batchs = new List<MaterialModelProxy>();

                for (int i = 0; i < count; i++)
                {
                    batchs.Add(toDnldItems[i]);

                    // A group is flushed at each index that is a nonzero multiple of six and at
                    // the last index, so the first group holds seven items and later ones six. For
                    // example, 15 items go as indices 0–6, 7–12 and 13–14.
                    if (i > 0 && i % oneGroupItemsCount == 0 || i == count - 1)
                    {
                        await BatchDownloadAsync(batchs);

                        // The list can be cleared and reused because BatchDownloadAsync has
                        // finished with it once the await returns.
                        batchs.Clear();
                    }
                }
            });
        }

        /// <summary>
        /// 批量下载
        /// </summary>
        /// <param name="toDnldItems"></param>
        /// <returns></returns>
        private async Task BatchDownloadAsync(List<MaterialModelProxy> toDnldItems)
        {
            List<Task> dnldTasks = new List<Task>();
            for (int i = 0; i < toDnldItems.Count; i++)
            {
                MaterialModelProxy toDnldItem = toDnldItems[i];
                // Items already downloaded or mid-download, for instance from an overlapping
                // batch, are skipped so no material is fetched twice at once.
                if (toDnldItem.IsDownload || toDnldItem.IsDownloading)
                {
                    continue;
                }
                dnldTasks.Add(DownLoadAsync(toDnldItem));
            }

            if (dnldTasks.Count > 0)
            {
                // Blocks this thread until every download in the group has ended. Failures inside
                // each download are logged there rather than surfacing here.
                Task.WaitAll(dnldTasks.ToArray());
            }

            await Task.FromResult(string.Empty);
        }

        /// <summary>
        /// 异步下载
        /// </summary>
        /// <param name="modelProxy"></param>
        /// <returns></returns>
        private async Task DownLoadAsync(MaterialModelProxy modelProxy)
        {
            try
            {
                // Marked before the await so a batch started meanwhile sees the item as busy.
                modelProxy.IsDownloading = true;
                bool ret = await _elementsService.DownLoadAsync(_webService, modelProxy.RealData,
                    (total, progress) =>
                    {
                        OnDownLoadProgressUpdate(modelProxy, total, progress);
                    }, default);
                modelProxy.IsDownload = ret;
                // Only a successful download re-resolves the path and, through
                // ResolveMaterialResource, updates copies in other categories.
                if (ret)
                {
                    //资源下载完成之后要重新解析一次
                    this.ResolveMaterialResource(modelProxy.RealData);
                }
            }
            catch (Exception ex)
            {
                _logger.Log(LogType.ERROR, ex.Message);
            }
            finally
            {
                modelProxy.IsDownloading = false;
                // A false result, or an exception before IsDownload was set, marks the item as not
                // found.
                modelProxy.IsNotFound = !(modelProxy.IsDownload);
                // Final report after IsDownloading has been cleared, so the UI sees the finished
                // state. The 100 passed as total is not read.
                OnDownLoadProgressUpdate(modelProxy, 100, (int)modelProxy.DnldProgress);
            }
        }

        /// <summary>
        /// 当点击素材的时候，解析素材资源的路径
        /// </summary>
        public virtual bool ResolveMaterialResource(MaterialModel materialModel)
        {
            if (_elementsService == null)
                return false;

            // The service's result becomes the return value and also decides whether the copies
            // are updated.
            bool downLoadState = _elementsService.ResolveMaterialResource(materialModel, this.ResourceType);
            if (downLoadState)
            {
                // Copies are entries with the same ID under a different CategoryPathName. The
                // clicked entry is excluded because it was just resolved, and each copy takes its
                // IsDownload flag.
                _lstSysMaterial.Where(s => s.ID == materialModel.ID && s.CategoryPathName != materialModel.CategoryPathName).ToList()
                    .ForEach(s =>
                    {
                        _elementsService.ResolveMaterialResource(s, this.ResourceType);
                        s.IsDownload = materialModel.IsDownload;
                    });
            }
            return downLoadState;
        }


        /// <summary>
        /// 当本地数据库中加载素材数据的时候，用于解析素材的资源路径
        /// </summary>
        /// <param name="materialModel"></param>
        public virtual void LoadMaterialResource(MaterialModel materialModel)
        {
            // Materials that aren't downloaded are left alone. Unlike ResolveMaterialResource,
            // every entry with the ID is resolved here, including the given one if it is in the
            // list.
            if (materialModel.IsDownload == false)
                return;

            _lstSysMaterial.Where(
                s => s.ID == materialModel.ID
                                ).ToList()
                                .ForEach(
                                s =>
                                {
                                    _elementsService.ResolveMaterialResource(s, this.ResourceType);
                                    s.IsDownload = materialModel.IsDownload;
                                });
        }

        /// <summary>
        /// 搜索规则
        /// </summary>
        protected bool SearchRule(string item, string searchContent)
        {
            //搜索框为空时，全部匹配
            if (string.IsNullOrEmpty(searchContent))
            {
                return true;
            }

            // A null or empty item fails any non-empty search. Otherwise a lowercase substring
            // test decides, so "Fade In" matches "fade" and "IN" but not "out".
            if (string.IsNullOrEmpty(item))
            {
                return false;
            }
            //不区分大小写
            return item.ToLower().Contains(searchContent.ToLower());
        }

        protected string QueryContent { get; set; }

        protected string CategoryName { get; set; }

        /// <summary>
        /// A lost online material fetched again: once this panel has loaded its materials, the entries with its ID
        /// are pointed at the downloaded resource.
        /// </summary>
        public virtual void LoadMaterialResource(DownloadEventHandleModel model)
        {
            // Skipped while the material list is null, as it is before this panel's first load.
            if (LstSysMaterial != null)
                LoadMaterialResource(model.MaterialModel);
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Transition panel controller: it loads transition categories and materials once from the elements
 * service and reports results through the event callback passed in. It keeps a working list
 * filtered by search text. LoadCategory publishes the categories. LoadCategoryItems and Search
 * each wait for the load, rebuild the working list with FilterMaterial, and publish it through
 * NotifyCategoryItems, which narrows it further to the category held in eq. Choosing a category
 * clears the search, while a search keeps the current category.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.Bridge.SingleFlow.Material.Transition
{
    internal class TransitionController : MaterialController
    {
        private Action<MaterialEventEntity> _materialEvent;
        /// <summary>
        /// Working list: all loaded materials, or only those whose display name matches the search
        /// text. NotifyCategoryItems then filters it by category.
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial;
        private string _searchContent;
        /// <summary>
        /// Kept so calls that arrive while the first load runs can await it instead of loading
        /// again.
        /// </summary>
        private Task _loadTask;

        public TransitionController(Action<MaterialEventEntity> materialEvent)
        {
            _lstQueryBaseMaterial = new List<MaterialModel>();
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.Transition;
            CategoryType = MaterialCategoryType.Transition;
        }

        /// <summary>
        /// 加载素材数据
        /// </summary>
        /// <returns></returns>
        private async Task LoadSysMaterial()
        {
            // A non-null category list means a load has started or ended, so these calls just wait
            // for it and return.
            if (LstSysCategory != null)
            {
                if (_loadTask != null)
                    await _loadTask;
                return;
            }

            // The lists are assigned before the await, so any later call waits for the same load and
            // the load runs only once. If loading throws, the lists stay empty and no retry
            // happens.
            LstSysCategory = new List<ICategory>();
            LstSysMaterial = new List<MaterialModel>();

            _logger?.Log(LogType.INFO, "start execute transition load data.");
            //  异步
            _loadTask = Task.Run(() =>
            {
                try
                {
                    //  从缓存数据获取素材资源信息；解析素材资源所在路径；
                    var tuple = _elementsService.LoadMaterials(ResourceType);

                    // The service's category list replaces the empty placeholder, while materials
                    // are appended into the list created above.
                    LstSysCategory = tuple.Item1;
                    LstSysMaterial.AddRange(tuple.Item2);
                    _lstQueryBaseMaterial.AddRange(LstSysMaterial);

                    _logger?.Log(LogType.INFO, "execute transition load data complete.");
                }
                catch (Exception ex)
                {
                    // Load failures are logged at INFO level with the exception message.
                    _logger?.Log(LogType.INFO, "execute transition load data :" + ex.Message + ".");
                }
            });
            await _loadTask;
        }

        /// <summary>
        /// 转场加载类别
        /// </summary>
        /// <returns></returns>
        public override async Task LoadCategory()
        {
            //  加载素材数据
            await LoadSysMaterial();

            //  通知界面
            NotifyCategory();
        }

        /// <summary>
        /// 通知类别
        /// </summary>
        private void NotifyCategory()
        {
            var entity = new MaterialEventEntity()
            {
                Status = MaterialEventType.RefreshCategory,
                Categories = LstSysCategory,
                Type = CategoryType
            };

            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// 转场加载类别素材
        /// </summary>
        /// <param name="categoryName"></param>
        public override async void LoadCategoryItems(string categoryName)
        {
            //  加载素材数据
            await LoadSysMaterial();

            //  获取分类
            eq = categoryName;
            // Picking a category drops any earlier search, so that category's whole list is shown.
            _searchContent = string.Empty;
            //  按类型过滤素材
            FilterMaterial();

            NotifyCategoryItems();
        }

        /// <summary>
        /// 监听同步类别素材
        /// </summary>
        private void NotifyCategoryItems()
        {
            var materials = _lstQueryBaseMaterial;
            // A blank eq shows the whole working list. Otherwise only materials whose
            // CategoryPathName contains eq are kept: eq "Basic" keeps a path such as
            // "Transition/Basic", and the initial "All" keeps paths containing "All".
            if (!string.IsNullOrWhiteSpace(eq))
            {
                materials = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(eq ?? "") >= 0);
            }

            var entity = new MaterialEventEntity()
            {
                Status = MaterialEventType.RefreshCategoryItems,
                CategoryName = eq,
                Categories = LstSysCategory,
                Materials = materials,
                Type = CategoryType
            };

            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="searchContent"></param>
        public override async void Search(string searchContent)
        {
            // Recorded before loading, so each call is counted even if the load fails.
            RecodeSearch();

            //  加载素材数据
            await LoadSysMaterial();

            // eq is left unchanged, so search results stay within the current category.
            _searchContent = searchContent;
            //  按类型过滤素材
            FilterMaterial();

            NotifyCategoryItems();
        }

        /// <summary>
        /// 过滤文本
        /// </summary>
        private void FilterMaterial()
        {
            // Rebuilt from LstSysMaterial on every call, so a new search starts from all materials
            // rather than from the previous results.
            _lstQueryBaseMaterial.Clear();

            //非空
            if (!string.IsNullOrEmpty(_searchContent))
            {
                var selettionElementsList = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(selettionElementsList);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(LstSysMaterial);
            }
        }
    }
}

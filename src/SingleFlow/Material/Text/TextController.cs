/*
 * Serves text (font) materials to the material panel through the MaterialEventEntity callback
 * given to the constructor. The first caller starts one background load of categories and
 * materials from _elementsService, and each later caller awaits it. LoadCategory sends the
 * category list, while LoadCategoryItems and Search rebuild the search-filtered
 * _lstQueryBaseMaterial and send the items of the current CategoryName. Choosing a category with
 * LoadCategoryItems clears the search text first.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SelneTro.Bridge.SingleFlow.Material.Text
{
    internal class TextController : MaterialController
    {
        /// <summary>
        /// Each notification goes out through ?.Invoke, so a null callback silences them.
        /// </summary>
        private Action<MaterialEventEntity> _materialEvent;
        /// <summary>
        /// Filled first by the background load, then cleared and refilled by every FilterMaterial
        /// call.
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();

        /// <summary>
        /// 相应的搜索关键词
        /// </summary>
        private string _searchContent;

        /// <summary>
        /// The background load started by the first call to LoadSysMaterial.
        /// </summary>
        private Task _loadTask;

        public TextController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            // The Font resource type is what _elementsService.LoadMaterials is asked for.
            ResourceType = SelneTro.Models.Model.ResourceUpdateModels.ResourceTypes.Font;
            CategoryType = MaterialCategoryType.Text;
        }

        #region public method

        #endregion

        #region private method

        /// <summary>
        /// Loads only once, because a non-null LstSysCategory counts as "loaded". It is set before
        /// the background work starts, so a second call waits for that first load instead of
        /// starting another. If the load throws, the lists stay empty and it is never retried.
        /// </summary>
        private async Task LoadSysMaterial()
        {
            if (LstSysCategory != null)
            {
                if (_loadTask != null)
                {
                    await _loadTask;
                }
                return;
            }
            LstSysCategory = new List<ICategory>();
            LstSysMaterial = new List<MaterialModel>();
            _logger?.Log(LogFactory.LogType.Step, "start execute text load data.");
            _loadTask = Task.Run(() =>
            {
                try
                {
                    var data = _elementsService.LoadMaterials(ResourceType);
                    // LstSysCategory is replaced by the loaded list, but LstSysMaterial is filled
                    // in place, so a reference taken during the load sees the items.
                    LstSysCategory = data.Item1;

                    LstSysMaterial.AddRange(data.Item2);
                    _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                    _logger?.Log(LogFactory.LogType.Step, "execute text load data complete.");
                }
                catch (Exception e)
                {
                    _logger?.Log(LogFactory.LogType.Step, $"execute text load data :{e.Message}.");
                }
            });
            await _loadTask;
        }

        #endregion

        /// <summary>
        /// Waits for the one-time load and sends categories only; items follow from
        /// LoadCategoryItems or Search.
        /// </summary>
        public override async Task LoadCategory()
        {
            await LoadSysMaterial();
            NotifyCategory();
        }

        /// <summary>
        /// 通知界面媒体类型以及，相应的加载数据
        /// </summary>
        private void NotifyCategory()
        {
            MaterialEventEntity entity = new MaterialEventEntity { Status = MaterialEventType.RefreshCategory, Categories = LstSysCategory, Type = CategoryType };
            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// Async void, so callers cannot await it; the empty search text makes FilterMaterial copy
        /// all of LstSysMaterial.
        /// </summary>
        public override async void LoadCategoryItems(string categoryName)
        {
            await LoadSysMaterial();
            CategoryName = categoryName;
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }

        private void NotifyCategoryItems()
        {
            var queryMaterial = _lstQueryBaseMaterial;
            // A blank CategoryName sends _lstQueryBaseMaterial itself, not a copy, so the next
            // FilterMaterial clears the list the handler received. Otherwise CategoryPathName must
            // contain CategoryName anywhere: "Bold" also picks a path containing "BoldItalic".
            if (!string.IsNullOrWhiteSpace(CategoryName))
            {
                queryMaterial = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(CategoryName) >= 0);
            }

            MaterialEventEntity entity = new MaterialEventEntity { Status = MaterialEventType.RefreshCategoryItems, CategoryName = CategoryName, Categories = LstSysCategory, Materials = queryMaterial, Type = CategoryType };
            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// CategoryName is kept, so search results stay inside the chosen category.
        /// </summary>
        public override async void Search(string searchContent)
        {
            RecodeSearch();
            await LoadSysMaterial();
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }

        /// <summary>
        /// 过滤媒体
        /// </summary>
        private void FilterMaterial()
        {
            // SearchRule decides whether DisplayName matches; empty text keeps every loaded
            // material.
            _lstQueryBaseMaterial.Clear();
            if (!String.IsNullOrEmpty(_searchContent))
            {
                var queryBaseMediaData = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(queryBaseMediaData);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(LstSysMaterial);
            }
        }
    }
}

/*
 * Loads the animation material catalogue once on a background thread and sends category and item
 * lists to the callback given to the constructor. Every public entry point first awaits
 * LoadSysMaterial, so calls made before or during loading share one load. LoadCategoryItems and
 * Search rebuild the working list by search text in FilterMaterial. NotifyCategoryItems then
 * narrows that list by category path before raising the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelneTro.Bridge.Models;
using SelneTro.LogFactory;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.Bridge.SingleFlow.Material.Animation
{
    internal class AnimationController : MaterialController
    {
        /// <summary>
        /// Receives every notification; when it is null, events are dropped, because each call uses
        /// ?.Invoke.
        /// </summary>
        private readonly Action<MaterialEventEntity> _materialEvent;
        private readonly List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();
        private string _searchContent;
        /// <summary>
        /// Stays null until the first call starts the load; later callers await this same task.
        /// </summary>
        private Task _loadTask;
        public AnimationController(Action<MaterialEventEntity> materialEvent)
        {
            _materialEvent = materialEvent;
            ResourceType = ResourceTypes.Animation;
            CategoryType = MaterialCategoryType.Animation;
        }

        private async Task LoadSysMaterial()
        {
            // A non-null category list means loading has begun, so later calls wait for that load
            // to finish and then return.
            if (LstSysCategory != null)
            {
                if (_loadTask != null)
                {
                    await _loadTask;
                }
                return;
            }
            // Both lists become non-null before the task runs, so when LoadMaterials throws, later
            // calls find them already set and do not load again.
            LstSysCategory = new List<ICategory>();
            LstSysMaterial = new List<MaterialModel>();
            _logger?.Log(LogType.DEBUG, "start execute animation load data.");
            _loadTask = Task.Run(
                () =>
                {
                    // Exceptions are logged and swallowed, so the task still completes normally
                    // and awaiting callers go on with whatever the lists hold.
                    try
                    {
                        var tpResult = _elementsService.LoadMaterials(ResourceType);
                        LstSysCategory = tpResult.Item1;
                        LstSysMaterial.AddRange(tpResult.Item2);

                        _lstQueryBaseMaterial.AddRange(LstSysMaterial);
                        _logger?.Log(LogType.DEBUG, "execute animation load data complete.");
                    }
                    catch (Exception exception)
                    {
                        _logger.Log(LogType.DEBUG, $"execute animation load data :{exception.Message}.");
                    }
                });
            await _loadTask;
        }

        public override async Task LoadCategory()
        {
            await LoadSysMaterial();
            NotifyCategory();
        }

        private void NotifyCategory()
        {
            MaterialEventEntity tpMaterial = new MaterialEventEntity
            {
                Status = MaterialEventType.RefreshCategory,
                Categories = LstSysCategory,
                Type = CategoryType,
            };
            _materialEvent?.Invoke(tpMaterial);
        }

        public override async void LoadCategoryItems(string categoryName)
        {
            await LoadSysMaterial();

            QueryContent = categoryName;
            // Clearing the search text means a category pick lists every item in that category and
            // drops any earlier search.
            _searchContent = string.Empty;
            FilterMaterial();
            NotifyCategoryItems();
        }

        private void NotifyCategoryItems()
        {
            var lstSysMaterial = _lstQueryBaseMaterial;
            // Null, empty or whitespace-only QueryContent sends the whole working list; for
            // example, QueryContent "Basic" keeps an item whose CategoryPathName is
            // "Effects/Basic/Fade", because IndexOf finds it at a non-negative position.
            if (!string.IsNullOrWhiteSpace(QueryContent))
            {
                // 根据materialCategoryName进行分类
                lstSysMaterial = _lstQueryBaseMaterial.FindAll(t => t.CategoryPathName.IndexOf(QueryContent ?? "") >= 0);
            }

            MaterialEventEntity tpMaterial = new MaterialEventEntity
            {
                Status = MaterialEventType.RefreshCategoryItems,
                CategoryName = QueryContent,
                Categories = LstSysCategory,
                Materials = lstSysMaterial,
                Type = CategoryType,
            };
            _materialEvent?.Invoke(tpMaterial);
        }

        public override async void Search(string searchContent)
        {
            RecodeSearch();
            await LoadSysMaterial();
            // QueryContent is left unchanged. With category "Basic" and search "blur",
            // FilterMaterial keeps items whose DisplayName matches "blur" under SearchRule, and
            // NotifyCategoryItems then keeps only those whose path contains "Basic".
            _searchContent = searchContent;
            FilterMaterial();
            NotifyCategoryItems();
        }

        private void FilterMaterial()
        {
            _lstQueryBaseMaterial.Clear();
            if (!string.IsNullOrEmpty(_searchContent))
            {
                var lstSearchClips = LstSysMaterial.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(lstSearchClips);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(LstSysMaterial);
            }
        }
    }
}

/*
 * Keeps the media materials shown in the material panel and reports changes through the
 * MaterialEventEntity callback given to the constructor. Materials sit in three lists:
 * _lstImportMaterial, loaded from and saved back through IMediaService; _lstProjectImport, filled
 * by RestExtMaterial and ImportMaterial; and LstSysMaterial. FilterMaterial merges the project and
 * system materials under the current search text into _lstQueryBaseMaterial. That list feeds the
 * category counts and the item list, which SortMaterial orders before it is sent. LoadCategory
 * uses LstSysCategory without loading it, so LoadSysMaterial, called by RestExtMaterial,
 * LoadCategoryItems and Search, has to have run first.
 */
using SelneTro.Bridge.Models;
using SelneTro.Common.Utls;
using SelneTro.DependencyInjection;
using SelneTro.ElementsManager.ITF;
using SelneTro.Models;
using SelneTro.Models.Model.ResourceUpdateModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SelneTro.Bridge.SingleFlow.Material.Media
{
    internal class MediaController : MaterialController
    {
        /// <summary>
        /// Supplies the saved import list and the category list, and stores the list built by
        /// SaveMaterial.
        /// </summary>
        private IMediaService _mediaService;
        /// <summary>
        /// Every notification goes out through ?.Invoke, so a null callback silences them all.
        /// </summary>
        private Action<MaterialEventEntity> _materialEvent;

        /// <summary>
        /// userContenxt
        /// </summary>
        private List<MaterialModel> _lstImportMaterial = new List<MaterialModel>();

        /// <summary>
        /// 由于角色多次切换界面的原因造成，或者添加多次项目的原因造成
        /// </summary>
        private List<MaterialModel> _lstProjectImport = new List<MaterialModel>();

        /// <summary>
        /// 这部分为过滤数据，需要一直存在
        /// </summary>
        private List<MaterialModel> _lstQueryBaseMaterial = new List<MaterialModel>();

        /// <summary>
        /// 搜索文本
        /// </summary>
        private string _searchContent;

        /// <summary>
        /// 排序字段
        /// </summary>
        private string _sortField;

        /// <summary>
        /// 排序方式
        /// </summary>
        private string _sortWay;

        public MediaController(Action<MaterialEventEntity> materialEvent)
        {
            _mediaService = SelneTro.DependencyInjection.ApplicationServiceExtensions.GetService<IMediaService>(System.Windows.Application.Current);
            _materialEvent = materialEvent;
            // CategoryType is stamped on both the category event and the item event this
            // controller sends.
            ResourceType = ResourceTypes.Material;
            CategoryType = MaterialCategoryType.Media;
        }



        #region public method

        /// <summary>
        /// Clears the service, then saves a list built from _lstImportMaterial first and
        /// _lstProjectImport second. An item is skipped if its SourceFileAddress is already in the
        /// list or it is IsNotFound. So a path kept from the import list keeps its project
        /// duplicate out.
        /// </summary>
        public void SaveMaterial(List<MaterialModel> materials)
        {
            _mediaService.Clear();
            materials =  new List<MaterialModel>();
            foreach (var item in _lstImportMaterial)
            {
                var hasData = materials.Any(t => t.SourceFileAddress == item.SourceFileAddress);
                if (!hasData)
                {
                    // Raises the -1 that ImportMaterial sets to 0 on the item itself, before the
                    // IsNotFound check, so skipped items are changed too.
                    if (item.SortIndex < 0)
                    {
                        item.SortIndex = 0;
                    }

                    if (item.IsNotFound) continue;
                    materials.Add(item);
                }
            }

            foreach (var item in _lstProjectImport)
            {
                var hasData = materials.Any(t => t.SourceFileAddress == item.SourceFileAddress);
                if (!hasData)
                {
                    if (item.SortIndex < 0)
                    {
                        item.SortIndex = 0;
                    }
                    if (item.IsNotFound) continue;
                    materials.Add(item);
                }
            }

            _mediaService.SaveData(materials);
        }

        #endregion


        #region private method

        /// <summary>
        /// 加载之前保留的数据
        /// </summary>
        private void LoadImportData()
        {
            
            // A null result becomes an empty list, so later Find and Remove calls on it do not
            // meet null.
            _lstImportMaterial = _mediaService.LoadData();
            if (_lstImportMaterial == null)
            {
                _lstImportMaterial = new List<MaterialModel>();
            }
        }

        /// <summary>
        /// 通知媒体的引用变动
        /// </summary>
        /// <param name="materialModel"></param>
        /// <param name="add"></param>
        internal void NotifyMaterialSelectCounter(MaterialModel materialModel, bool add)
        {
            MaterialEventEntity entity = new MaterialEventEntity { Material = materialModel };

            if (add)
            {
                entity.Status = MaterialEventType.AddMaterialCounter;
            }
            else
            {
                entity.Status = MaterialEventType.ReduceMaterialCounter;
            }

            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// 通知清除之前保存素材的计数器
        /// </summary>
        public void ClearMaterialSelectCounter()
        {
            // RestExtMaterial sends this before reloading the saved imports.
            MaterialEventEntity entity = new MaterialEventEntity { Status = MaterialEventType.ClearMaterialSelectCounter };
            _materialEvent?.Invoke(entity);
        }

        private async Task LoadSysMaterial()
        {
            // Categories are fetched only while LstSysCategory is null, and LstSysMaterial starts
            // as an empty list here. With no await inside, the returned task is already complete
            // when the call returns.
            if (LstSysCategory != null)
            {
                return;
            }
            LstSysCategory = _mediaService.GetMaterialCategorys();
            LstSysMaterial = new List<MaterialModel>();
            _lstQueryBaseMaterial.AddRange(LstSysMaterial);
        }

        #endregion

        /// <summary>
        /// Refilters, sends categories with fresh counts, then defers to the base class.
        /// SetCategoryCount walks LstSysCategory, so calling this before LoadSysMaterial has run
        /// throws a NullReferenceException.
        /// </summary>
        public override async Task LoadCategory()
        {
            SetQueryBaseMaterial();
            NotifyCategory();
            await base.LoadCategory();
        }

        /// <summary>
        /// 通知界面媒体类型以及，相应的加载数据
        /// </summary>
        private void NotifyCategory()
        {
            SetCategoryCount();
            MaterialEventEntity entity = new MaterialEventEntity { Status = MaterialEventType.RefreshCategory, Categories = LstSysCategory, Type = CategoryType };
            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// 这个改变可能伴随这数据的改变, 后续如果改变会造成一定的性能问题
        /// </summary>
        /// <returns></returns>
        private void SetCategoryCount()
        {
            // Counts come from _lstQueryBaseMaterial, so they follow the search filter. The
            // Default category counts non-system materials, the rule NotifyCategoryItems uses for
            // "My Album", and others count exact Category matches. Example: two imported files and
            // one system item in Nature give Default 2 and Nature 1.
            LstSysCategory.ForEach(k =>
            {
                if (k.Default)
                {
                    k.Count = _lstQueryBaseMaterial.Where(t => t.IsSystem == false).Count();
                }
                else
                {
                    k.Count = _lstQueryBaseMaterial.Where(t => t.Category == k.CategoryName).Count();
                }
            });
        }

        /// <summary>
        /// Being async void, it cannot be awaited, and its exceptions do not reach the caller.
        /// </summary>
        public override async void LoadCategoryItems(string categoryName, string sortField, string sortWay)
        {
            _sortField = sortField;
            _sortWay = sortWay;
            await LoadSysMaterial();
            CategoryName = categoryName;
            SetQueryBaseMaterial();
            NotifyCategoryItems();
        }

        private void NotifyCategoryItems()
        {
            // "My Album" is matched by exact text and lists non-system materials whatever their
            // Category. Any other name needs an exact Category match.
            var isMyAlbum = CategoryName == "My Album";
            List<MaterialModel> queryMaterial = new List<MaterialModel>();
            if (isMyAlbum)
            {
                queryMaterial = _lstQueryBaseMaterial.FindAll(t => isMyAlbum && t.IsSystem == false);
            }
            else
            {
                queryMaterial = _lstQueryBaseMaterial.FindAll(t => t.Category == CategoryName);
            }
            queryMaterial = SortMaterial(queryMaterial);
            MaterialEventEntity entity = new MaterialEventEntity { Status = MaterialEventType.RefreshCategoryItems, CategoryName = CategoryName, Categories = LstSysCategory, Materials = queryMaterial, Type = CategoryType };
            _materialEvent?.Invoke(entity);
        }

        /// <summary>
        /// 设置查询媒体
        /// </summary>
        private void SetQueryBaseMaterial()
        {
            FilterMaterial();
        }


        /// <summary>
        /// 系统素材加载
        /// </summary>
        /// <returns></returns>
        public async Task RestExtMaterial(List<MaterialModel> materials)
        {
            // Resets for a new project: empty search, categories loaded, counters cleared, saved
            // imports reloaded. Then _lstProjectImport takes the given list with each SortIndex at
            // 0. A null list leaves it empty. The list is kept by reference, so ImportMaterial and
            // DeleteMaterial later change the caller's list as well.
            _searchContent = "";
            await LoadSysMaterial();
            ClearMaterialSelectCounter();
            LoadImportData();
            _lstProjectImport.Clear();
            if (materials != null)
            {
                foreach (var material in materials)
                {
                    material.SortIndex = 0;
                }
                _lstProjectImport = materials;
            }
            // Not awaited; LoadCategory's synchronous part (filter, counts, RefreshCategory event)
            // still runs before this returns.
            LoadCategory();
        }

        /// <summary>
        /// 过滤保留数据
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        public FilterImportMaterialEntity FilterImportMaterial(List<string> files)
        {
            // Each path is looked up in both lists by SourceFileAddress, taking the first match. A
            // path found in both lands in both result lists, and unmatched paths are dropped.
            FilterImportMaterialEntity entity = new FilterImportMaterialEntity();
            foreach (var file in files)
            {
                MaterialModel data = _lstImportMaterial.Find(t => t.SourceFileAddress == file);
                if (data is not null)
                {
                    entity.ImportMaterials.Add(data);
                }
                data = _lstProjectImport.Find(t => t.SourceFileAddress == file);
                if (data is not null)
                {
                    entity.ProjectMaterials.Add(data);
                }
            }
            return entity;
        }

        /// <summary>
        /// 媒体导入
        /// </summary>
        /// <returns></returns>
        public bool ImportMaterial(MaterialModel material)
        {
            // Rejects null and any path already in the project list, unless that entry is
            // IsNotFound. In that case a second entry with the same path is added. The new item
            // gets SortIndex -1 so Ascending SortIndex order puts it first. True means it was
            // added and passes the current search text.
            if (material is null || _lstProjectImport.Any(t => t.SourceFileAddress == material.SourceFileAddress&&!t.IsNotFound))
            {
                return false;
            }
            material.SortIndex = -1;
            _lstProjectImport.Add(material);
            return String.IsNullOrEmpty(_searchContent) || SearchRule(material.DisplayName, _searchContent);
        }

        /// <summary>
        /// 这个方法在界面执行
        /// </summary>
        /// <param name="materials"></param>
        /// <returns></returns>
        public bool DeleteMaterial(List<MaterialModel> materials)
        {
            // System materials are left alone. Others lose their picture thumbnail file and are
            // removed from all three lists. The result is true even for null input.
            if (materials is not null)
            {
                foreach (var material in materials)
                {
                    if (!material.IsSystem)
                    {
                        if (material._Type == MaterialType.Pictures)
                        {
                            ImageSourceUtil.DeleteThumImagePathFile(material.ThumImagePath);
                        }
                        _lstProjectImport.Remove(material);
                        _lstImportMaterial.Remove(material);
                        _lstQueryBaseMaterial.Remove(material);
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// The search text is set before FilterMaterial, and counts are recomputed after it, so
        /// counts and items match the new filter.
        /// </summary>
        public override async void Search(string searchContent, string sortField, string sortWay)
        {
            RecodeSearch();
            _sortField = sortField;
            _sortWay = sortWay;
            await LoadSysMaterial();
            _searchContent = searchContent;
            SetQueryBaseMaterial();
            SetCategoryCount();
            NotifyCategoryItems();
        }


        public async void Sort(string sortField, string sortWay)
        {
            _sortField = sortField;
            _sortWay = sortWay;
            RecodeSort(_sortField);
            // Re-sorts the current _lstQueryBaseMaterial without refiltering. NotifyCategoryItems
            // runs on a thread-pool thread, so the callback is invoked there.
            await Task.Run(NotifyCategoryItems);
        }

        /// <summary>
        /// 过滤媒体
        /// </summary>
        private void FilterMaterial()
        {
            // Project imports come before system materials, and _lstImportMaterial is not part of
            // the set. IsSelected is reset on every candidate, even ones the search then drops.
            List<MaterialModel> materials = new List<MaterialModel>();
            materials.AddRange(_lstProjectImport);
            materials.AddRange(LstSysMaterial);
            materials.ForEach(material =>
            {
                material.IsSelected = false;
            });
            _lstQueryBaseMaterial.Clear();
            if (!String.IsNullOrEmpty(_searchContent))
            {
                var queryBaseMediaData = materials.Where(t => SearchRule(t.DisplayName, _searchContent));
                _lstQueryBaseMaterial.AddRange(queryBaseMediaData);
            }
            else
            {
                _lstQueryBaseMaterial.AddRange(materials);
            }
        }

        public List<MaterialModel> GetAllMediaExtMaterial()
        {
            List<MaterialModel> materials = new List<MaterialModel>();
            materials.AddRange(_lstProjectImport);
            return materials;
        }

        /// <summary>
        /// 锁帮扶视频的排序，以及名称的排序
        /// </summary>
        /// <param name="materials"></param>
        private List<MaterialModel> SortMaterial(List<MaterialModel> materials)
        {
            // Name, CategoryName and CreateTime sort by that key, descending only for exactly
            // "Descending". CreateTime ties fall back to DisplayName.
            if (!String.IsNullOrEmpty(_sortField))
            {
                IOrderedEnumerable<MaterialModel> queryMaterial = null;
                if (_sortField == "Name")
                {
                    if (_sortWay == "Descending")
                    {
                        queryMaterial = materials.OrderByDescending(t => t.DisplayName);
                    }
                    else
                    {
                        queryMaterial = materials.OrderBy(t => t.DisplayName);
                    }
                }
                else if (_sortField == "CategoryName")
                {
                    if (_sortWay == "Descending")
                    {
                        queryMaterial = materials.OrderByDescending(t => t.Category);
                    }
                    else
                    {
                        queryMaterial = materials.OrderBy(t => t.Category);
                    }
                }
                else if (_sortField == "CreateTime")
                {
                    if (_sortWay == "Descending")
                    {
                        queryMaterial = materials.OrderByDescending(t => t.CreatedDate).ThenByDescending(t => t.DisplayName);
                    }
                    else
                    {
                        queryMaterial = materials.OrderBy(t => t.CreatedDate).ThenBy(f => f.DisplayName);
                    }
                }

                if (queryMaterial != null)
                {
                    return queryMaterial.ToList();
                }
            }
            // With no or an unknown field, SortIndex orders only for "Ascending" or "Descending";
            // any other value keeps the incoming order. Example: a new import at -1 and two items
            // at 0 under Ascending put the import first. OrderBy is stable, so the two keep their
            // relative order.
            if (_sortWay == "Ascending")
            {
                return materials.OrderBy(t => t.SortIndex).ToList();
            }
            else if (_sortWay == "Descending")
            {
                return materials.OrderByDescending(t => t.SortIndex).ToList();
            }
            return materials;
        }
    }
}

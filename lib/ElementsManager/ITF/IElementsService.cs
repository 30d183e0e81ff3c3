/*
 * Declares the materials contracts: IElementsService loads, resolves, downloads and lists a
 * resource type's materials, while IMediaService loads, saves and clears a material list and gives
 * its categories.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Common.WebService;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.ElementsManager.ITF
{
    public interface IElementsService
    {
        Tuple<List<ICategory>, List<MaterialModel>> LoadMaterials(ResourceTypes resourceType);
        bool ResolveMaterialResource(MaterialModel material, ResourceTypes resourceType);
        /// <summary>
        /// In ElementsServiceImpl, progress gets (total bytes, percent), and false comes back when
        /// there is no store address or no material ID.
        /// </summary>
        Task<bool> DownLoadAsync(IWebService webService, MaterialModel material, Action<int, int> progress, CancellationToken cancellationToken);
        Task InitiateOnlineVersion(string url, string version);
        List<ResourceTypes> LoadOnlineMaterialTypes();
    }

    public interface IMediaService
    {
        List<ICategory> GetMaterialCategorys();
        List<MaterialModel> LoadData();
        void SaveData(List<MaterialModel> materials);
        void Clear();
    }
}

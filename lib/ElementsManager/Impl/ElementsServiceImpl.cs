using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Common.WebService;
using SelneTro.Communication.Impl;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.ElementsManager.Impl
{
    public class ElementsServiceImpl : IElementsService
    {
        private readonly string _localConfigsPath;
        private readonly string _configAppPath;
        private readonly ILog _log;
        private readonly FileOprationImpl _fileOpration;

        public ElementsServiceImpl(string localConfigsPath, string configAppPath, ILog log, FileOprationImpl fileOpration)
        {
            _localConfigsPath = localConfigsPath;
            _configAppPath = configAppPath;
            _log = log;
            _fileOpration = fileOpration;
        }

        public Tuple<List<ICategory>, List<MaterialModel>> LoadMaterials(ResourceTypes resourceType) => throw new NotImplementedException();
        public bool ResolveMaterialResource(MaterialModel material, ResourceTypes resourceType) => throw new NotImplementedException();
        public Task<bool> DownLoadAsync(IWebService webService, MaterialModel material, Action<int, int> progress, CancellationToken cancellationToken) => throw new NotImplementedException();
        public Task InitiateOnlineVersion(string url, string version) => throw new NotImplementedException();
    }
}

using System;
using System.Collections.Generic;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;

namespace SelneTro.ProjectXmlService
{
    public class MediaService : IMediaService
    {
        private readonly ILog _log;

        public MediaService(ILog log)
        {
            _log = log;
        }

        public List<ICategory> GetMaterialCategorys() => throw new NotImplementedException();
        public List<MaterialModel> LoadData() => throw new NotImplementedException();
        public void SaveData(List<MaterialModel> materials) => throw new NotImplementedException();
        public void Clear() => throw new NotImplementedException();
    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SelneTro.Common.Utls;
using SelneTro.Common.WebService;
using SelneTro.Communication.Impl;
using SelneTro.DataCache;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;
using SelneTro.Models.Model.ResourceUpdateModels;

namespace SelneTro.ElementsManager.Impl
{
    /// <summary>
    /// The online materials of each resource type: those of the catalogue shipped in the program's Configs folder
    /// (Materials.json: resource type -> materials) and those the online store lists. A material's ID,
    /// "&lt;resource type&gt;/&lt;file&gt;", is its key on the store and its path below the resource cache; the
    /// material is downloaded when that file exists.
    /// </summary>
    public class ElementsServiceImpl : IElementsService
    {
        private const string AllCategory = "All";
        private readonly string _localConfigsPath;
        private readonly string _configAppPath;
        private readonly ILog _log;
        private readonly FileOprationImpl _fileOpration;
        private readonly IWebService _web;

        public ElementsServiceImpl(string localConfigsPath, string configAppPath, ILog log, FileOprationImpl fileOpration)
        {
            _localConfigsPath = localConfigsPath;
            _configAppPath = configAppPath;
            _log = log;
            _fileOpration = fileOpration;
            _web = new HttpWebService(log);
        }

        /// <summary>The store's address, a plain setting; empty means no store.</summary>
        private static string StoreUrl => ConfigurationManager.AppSettings["materialStoreUrl"]?.TrimEnd('/');

        /// <summary>The categories ("All" first, the default) and materials of a type; none for a type with no materials.</summary>
        public Tuple<List<ICategory>, List<MaterialModel>> LoadMaterials(ResourceTypes resourceType)
        {
            Enum.TryParse(Name(resourceType), out MaterialType kind);
            var materials = new List<MaterialModel>();
            foreach (var material in Catalogue(resourceType).Concat(OnlineItems(StoreUrl, resourceType, null)))
            {
                if (materials.Any(m => m.ID == material.ID && m.Category == material.Category))
                    continue;
                material._Type = resourceType == ResourceTypes.clip ? MaterialType.VisualEffect : kind;
                material.CategoryPathName = AllCategory + "/" + material.Category;
                material.IsSystem = true;
                ResolveMaterialResource(material, resourceType);
                materials.Add(material);
            }
            var categories = materials.GroupBy(m => m.Category).Select(g => (ICategory)new MaterialCategory(g.Key, false) { Count = g.Count() }).ToList();
            if (categories.Count > 0)
                categories.Insert(0, new MaterialCategory(AllCategory, true) { Count = materials.Select(m => m.ID).Distinct().Count() });
            return Tuple.Create(categories, materials);
        }

        /// <summary>Points the material at its downloaded file; answers whether it is downloaded.</summary>
        public bool ResolveMaterialResource(MaterialModel material, ResourceTypes resourceType)
        {
            string file = LocalFile(material);
            material.IsDownload = File.Exists(file);
            if (material.IsDownload)
                material.SourceFileAddress = file;
            return material.IsDownload;
        }

        /// <summary>Fetches the material's file from the store into the resource cache, reporting (total bytes, percent).</summary>
        public async Task<bool> DownLoadAsync(IWebService webService, MaterialModel material, Action<int, int> progress, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(StoreUrl) || string.IsNullOrEmpty(material?.ID))
                return false;
            string url = StoreUrl + "/files/" + string.Join("/", material.ID.Split('/').Select(Uri.EscapeDataString));
            string file = LocalFile(material);
            bool done = await webService.DownloadFileAsync(url, file, (read, total) => progress?.Invoke((int)total, total > 0 ? (int)(read * 100 / total) : 0), cancellationToken);
            if (done)
                material.SourceFileAddress = file;
            return done;
        }

        /// <summary>Refreshes the cached store lists of every catalogue type from the store at url.</summary>
        public Task InitiateOnlineVersion(string url, string version)
            => Task.Run(() => LoadOnlineMaterialTypes().ForEach(type => OnlineItems(url?.TrimEnd('/'), type, version)));

        /// <summary>The resource types the catalogue has online materials for.</summary>
        public List<ResourceTypes> LoadOnlineMaterialTypes()
            => Catalogues().Keys.Select(name => Enum.TryParse(name, out ResourceTypes type) ? type : ResourceTypes.Unknown).Where(t => t != ResourceTypes.Unknown).ToList();

        private Dictionary<string, List<MaterialModel>> Catalogues()
            => JsonCache.Read<Dictionary<string, List<MaterialModel>>>(Path.Combine(_configAppPath, "Materials.json")) ?? new Dictionary<string, List<MaterialModel>>();

        private List<MaterialModel> Catalogue(ResourceTypes type)
            => Catalogues().TryGetValue(Name(type), out var materials) ? materials : new List<MaterialModel>();

        /// <summary>The store's list of a type, kept in the local configs so that it is there when the store is not.</summary>
        private List<MaterialModel> OnlineItems(string storeUrl, ResourceTypes type, string version)
        {
            string cache = Path.Combine(_localConfigsPath, "Online" + Name(type) + ".json");
            if (!string.IsNullOrEmpty(storeUrl))
            {
                try
                {
                    string list = _web.GetString(storeUrl + "/items/" + Name(type) + (version == null ? "" : "?version=" + Uri.EscapeDataString(version)));
                    File.WriteAllText(cache, list);
                }
                catch (Exception ex) when (ex is WebException || ex is IOException)
                {
                    _log?.Log(LogType.WARN, "online materials of " + type + " not loaded: " + ex.Message);
                }
            }
            return JsonCache.Read<List<MaterialModel>>(cache) ?? new List<MaterialModel>();
        }

        /// <summary>A type's first declared name (ToString may give an alias such as StickerAnimation).</summary>
        private static string Name(ResourceTypes type)
            => typeof(ResourceTypes).GetFields(BindingFlags.Public | BindingFlags.Static).First(f => (ResourceTypes)f.GetValue(null) == type).Name;

        private static string LocalFile(MaterialModel material) => Path.Combine(PathUtils.ResCachePath, material.ID ?? "");
    }
}

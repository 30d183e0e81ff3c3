using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelneTro.Common.Utls;
using SelneTro.DataCache;
using SelneTro.ElementsManager.ITF;
using SelneTro.LogFactory.ITF;
using SelneTro.Models;
using SelneTro.Models.Interfaces;

namespace SelneTro.ProjectXmlService
{
    /// <summary>The library of imported media files, kept in the local configs (ImportMaterials.json).</summary>
    public class MediaService : IMediaService
    {
        private static readonly string[] VideoExtensions = { ".mp4", ".mov", ".avi", ".mkv", ".wmv", ".flv", ".m4v", ".mpg", ".mpeg", ".ts", ".3gp", ".webm" };
        private static readonly string[] PictureExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp" };
        private readonly ILog _log;

        public MediaService(ILog log)
        {
            _log = log;
        }

        private static string DataFile => Path.Combine(PathUtils.LocalConfigsPath, "ImportMaterials.json");

        /// <summary>"My Album" (the default: every imported file), then one category per kind.</summary>
        public List<ICategory> GetMaterialCategorys()
            => new List<ICategory> { new MaterialCategory("My Album", true), new MaterialCategory(MediaType.Videos, false), new MaterialCategory(MediaType.Pictures, false) };

        /// <summary>The saved library. A file's kind follows its extension; files of a kind the program can't use are
        /// dropped, and files no longer on disk are marked not found.</summary>
        public List<MaterialModel> LoadData()
        {
            var materials = JsonCache.Read<List<MaterialModel>>(DataFile) ?? new List<MaterialModel>();
            materials.RemoveAll(m => Kind(m.SourceFileAddress) == null);
            foreach (var material in materials)
            {
                material.Category = Kind(material.SourceFileAddress);
                material._Type = material.Category == MediaType.Pictures ? MaterialType.Pictures : MaterialType.Video;
                material.IsNotFound = !File.Exists(material.SourceFileAddress);
            }
            return materials;
        }

        public void SaveData(List<MaterialModel> materials) => JsonCache.Write(DataFile, materials);

        public void Clear() => File.Delete(DataFile);

        private static string Kind(string file)
        {
            string extension = Path.GetExtension(file ?? "").ToLowerInvariant();
            return VideoExtensions.Contains(extension) ? MediaType.Videos : PictureExtensions.Contains(extension) ? MediaType.Pictures : null;
        }
    }
}

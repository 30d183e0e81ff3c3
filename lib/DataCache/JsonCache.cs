using System.IO;
using Newtonsoft.Json;

namespace SelneTro.DataCache
{
    /// <summary>The JSON data files of the materials: the shipped catalogue, the cached store lists, the media library.</summary>
    public static class JsonCache
    {
        /// <summary>The file's content, or null when there is no file.</summary>
        public static T Read<T>(string path) where T : class
            => File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;

        public static void Write(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}

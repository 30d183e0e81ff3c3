using System.Collections.Generic;

namespace SelneTro.Bll.Model.FileProcessing
{
    public static class Translation
    {
        public static LanguageExtension LanguageExtend { get; } = new LanguageExtension();
    }

    /// <summary>The program's texts by key (English); a key without a text is shown as it is.</summary>
    public class LanguageExtension
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["TimeLineView_Track_limit_Message"] = "The clip cannot be placed there: the track is locked, taken at that time, or no more tracks can be added."
        };

        public string _T(string key) => key != null && Texts.TryGetValue(key, out string text) ? text : key;
    }
}

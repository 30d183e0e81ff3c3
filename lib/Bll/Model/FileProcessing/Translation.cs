using System;

namespace SelneTro.Bll.Model.FileProcessing
{
    public static class Translation
    {
        public static LanguageExtension LanguageExtend { get; } = new LanguageExtension();
    }

    public class LanguageExtension
    {
        public string _T(string key) => throw new NotImplementedException();
    }
}

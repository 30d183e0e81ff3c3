using System;

namespace SelneTro.Common.Utls
{
    public static class StringExtensions
    {
        /// <summary>A new unique id (32 hex digits); the string it is called on is not used.</summary>
        public static string GetGUID(this string value) => Guid.NewGuid().ToString("N");
    }
}

/*
 * Adds a string check that matches a term only as a whole word, using regex word boundaries.
 */
using System.Text.RegularExpressions;

namespace ZalraLin.Localization
{
    public static class Extensions
    {
        public static bool ContainsExact(this string text, string term)
        {
            return Regex.IsMatch(text, @"\b" + Regex.Escape(term ?? string.Empty) + @"\b");
        }
    }
}

using System.Text.RegularExpressions;

namespace LorsaRa.Common.Text
{
    /// <summary>
    /// How a text is searched for.
    /// </summary>
    [Flags]
    public enum FindTextTypes
    {
        /// <summary>Exact, case-sensitive comparison.</summary>
        None = 0,
        /// <summary>Letters match regardless of case.</summary>
        CaseInsensitive = 1,
        /// <summary>The whole text must match, not a part of it.</summary>
        WholeText = 2,
    }

    /// <summary>
    /// Text search.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// True when <paramref name="text"/> contains <paramref name="pattern"/>: as plain text, as
        /// a pattern with the wild cards * and ? (<paramref name="useWildCards"/>) or as a regular
        /// expression (<paramref name="useRegularExpression"/>).
        /// </summary>
        public static bool Contains(string text, string pattern, FindTextTypes types, bool useWildCards, bool useRegularExpression)
        {
            if (text == null || pattern == null)
            {
                return false;
            }
            string regex;
            if (useRegularExpression)
            {
                regex = pattern;
            }
            else
            {
                regex = Regex.Escape(pattern);
                if (useWildCards)
                {
                    regex = regex.Replace(@"\*", ".*").Replace(@"\?", ".");
                }
            }
            if (types.HasFlag(FindTextTypes.WholeText))
            {
                regex = "^(?:" + regex + ")$";
            }
            var options = types.HasFlag(FindTextTypes.CaseInsensitive) ? RegexOptions.IgnoreCase | RegexOptions.CultureInvariant : RegexOptions.None;
            return Regex.IsMatch(text, regex, options, TimeSpan.FromSeconds(1));
        }
    }
}

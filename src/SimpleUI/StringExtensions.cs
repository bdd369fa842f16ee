using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SimpleUI
{
    /// <summary>
    /// String extensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a string
        /// </summary>
        /// <param name="initial">The initial string</param>
        /// <param name="MaxCharacters">Limit</param>
        /// <returns>Returns a list of split strings</returns>
        public static List<string> SplitOn(this string initial, int MaxCharacters)
        {
            var splitLines = new List<string>();

            // Null or empty input gives an empty list, never null.
            if (!string.IsNullOrEmpty(initial))
            {
                var targetGroup = "Line";
                // With MaxCharacters 10 the pattern is (?<Line>.{1,10})(?:\W|$). Each line is up
                // to 10 characters ending before a non-word character or a line end, and that
                // separator is dropped. With Multiline, $ also matches before a newline, so no
                // line spans one.
                var pattern = string.Format(@"(?<{0}>.{{1,{1}}})(?:\W|$)", targetGroup, MaxCharacters);

                splitLines = Regex.Matches(initial, pattern, RegexOptions.Multiline | RegexOptions.CultureInvariant)
                    .OfType<Match>()
                    .Select(mt => mt.Groups[targetGroup].Value)
                    .ToList();
            }

            return splitLines;
        }
    }
}

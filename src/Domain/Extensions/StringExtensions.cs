/*
 * Helpers that turn names and lists into display text.
 */
using System.Text.RegularExpressions;

namespace FenvoRix.OnSite.Domain.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Adds a space before each capital letter that follows a lowercase letter or digit:
        /// "CreatedOnUTC" becomes "Created On UTC".
        /// </summary>
        public static string ToSpaceSeparatedPascalCase(this string value) => Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])", " ");

        public static string ToSeperatorDelimited(this IEnumerable<string> values, string separator) => string.Join(separator, values);
    }
}

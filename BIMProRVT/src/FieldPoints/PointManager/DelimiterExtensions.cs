using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// Extensions for the <see cref="FieldPointExportDelimiter"/> enum.
    /// </summary>
    public static class DelimiterExtensions
    {
        /// <summary>
        /// Gets the string literal for the specified delimiter.
        /// </summary>
        ///
        /// <param name="e">The delimiter.</param>
        ///
        /// <returns>The string literal for the specified <paramref name="e"/>.</returns>
        public static string GetStringLiteral(this FieldPointExportDelimiter e)
        {
            // The value comes from the DelimiterAttribute on the enum member.
            return e.GetAttribute<DelimiterAttribute, string>(x => x.Delimiter);
        }
    }
}

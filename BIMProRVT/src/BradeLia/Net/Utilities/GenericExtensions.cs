/*
 * Wraps NextNameBuilder so that a list of names yields one new name in a single call. Each
 * overload creates a new builder over the names, sets only the options it receives and calls
 * GetNextAvailableName once. Options that are left out stay null or -1 and are inferred from the
 * names. The builder is discarded, so calling again with the same unchanged list returns the same
 * name. Callers that need several names must add each result to the list or keep their own
 * NextNameBuilder.
 */
using System.Collections.Generic;
using NextNameBuilder = BradeLia.Net.Utilities.NextNameBuilder;

namespace BradeLia.Net.Utilities
{
    public static class GenericExtensions
    {
        public static string GetNextAvailableName(this IEnumerable<string> names)
        {
            var nextNameBuilder = new NextNameBuilder(names);
            return nextNameBuilder.GetNextAvailableName();
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName)
        {
            return new NextNameBuilder(names)
            {
                BaseName = baseName
            }.GetNextAvailableName();
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName, string delimiter)
        {
            return new NextNameBuilder(names)
            {
                BaseName = baseName,
                Delimiter = delimiter
            }.GetNextAvailableName();
        }

        /// <summary>
        /// A positive trailingDigitLength fixes the zero padding, so 3 turns number 4 into 004. A
        /// value of 0 or less leaves the width to be inferred.
        /// </summary>
        public static string GetNextAvailableName(this IEnumerable<string> names, int trailingDigitLength)
        {
            return new NextNameBuilder(names)
            {
                TrailingDigitLength = trailingDigitLength
            }.GetNextAvailableName();
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, int trailingDigitLength, string delimiter)
        {
            return new NextNameBuilder(names)
            {
                TrailingDigitLength = trailingDigitLength,
                Delimiter = delimiter
            }.GetNextAvailableName();
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName, int trailingDigitLength)
        {
            return new NextNameBuilder(names)
            {
                BaseName = baseName,
                TrailingDigitLength = trailingDigitLength
            }.GetNextAvailableName();
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName, int trailingDigitLength, string delimiter)
        {
            return new NextNameBuilder(names)
            {
                BaseName = baseName,
                TrailingDigitLength = trailingDigitLength,
                Delimiter = delimiter
            }.GetNextAvailableName();
        }
    }
}

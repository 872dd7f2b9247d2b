using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BradeLia.Net.Extensions.Primitives
{
    /// <summary>
    /// Text helpers: encoding checks, casing, and trimming of numbers and symbols.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text can be written as UTF-8 and read back unchanged (a lone surrogate
        /// cannot). <paramref name="throwOnInvalidBytes"/> is handed to the <see cref="UTF8Encoding"/>
        /// that does the check. Null counts as encodable.
        /// </summary>
        public static bool IsUTF8Encodable(this string value, bool throwOnInvalidBytes)
        {
            if (value == null)
            {
                return true;
            }

            try
            {
                var encoding = new UTF8Encoding(false, throwOnInvalidBytes);
                return encoding.GetString(encoding.GetBytes(value)) == value;
            }
            catch (EncoderFallbackException)
            {
                return false;
            }
            catch (DecoderFallbackException)
            {
                return false;
            }
        }

        /// <summary>
        /// The characters that UTF-8 cannot encode: surrogates that are not part of a valid pair.
        /// </summary>
        public static IEnumerable<char> GetNonEncodableChars(this string value)
        {
            var result = new List<char>();
            if (value == null)
            {
                return result;
            }

            for (int i = 0; i < value.Length; i++)
            {
                if (char.IsHighSurrogate(value[i]) && i + 1 < value.Length && char.IsLowSurrogate(value[i + 1]))
                {
                    i++;
                    continue;
                }

                if (char.IsSurrogate(value[i]))
                {
                    result.Add(value[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// "RunAutoSpool" gives "Run Auto Spool", "PDFExport" gives "PDF Export".
        /// </summary>
        public static string CamelCaseToTitleCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var spaced = Regex.Replace(value, @"(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            return char.ToUpper(spaced[0]) + spaced.Substring(1);
        }

        /// <summary>
        /// Removes the digits at the end of the text ("Wall_03" gives "Wall_"), and also those at the
        /// start when <paramref name="trimStart"/> is set.
        /// </summary>
        public static string TrimNumbers(this string value, bool trimStart = false)
        {
            if (value == null)
            {
                return null;
            }

            var result = value.TrimEnd().TrimEnd("0123456789".ToCharArray());
            return trimStart ? result.TrimStart().TrimStart("0123456789".ToCharArray()) : result;
        }

        /// <summary>
        /// Removes the digits, symbols, punctuation and spaces at the end of the text ("Wall_03" gives "Wall").
        /// </summary>
        public static string TrimSymbolsAndNumbers(this string value)
        {
            if (value == null)
            {
                return null;
            }

            int end = value.Length;
            while (end > 0 && !char.IsLetter(value[end - 1]))
            {
                end--;
            }

            return value.Substring(0, end);
        }

        /// <summary>
        /// The number written at the end of the text ("Wall_07" gives 7), or null when it does not end in a digit.
        /// </summary>
        public static int? GetTrailingNumber(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var match = Regex.Match(value.TrimEnd(), @"\d+$");
            return match.Success && int.TryParse(match.Value, out int number) ? number : (int?)null;
        }

        /// <summary>
        /// Trims the text and turns every run of white space inside it into one space.
        /// </summary>
        public static string RemoveExtraSpaces(this string value)
        {
            return value == null ? null : Regex.Replace(value.Trim(), @"\s+", " ");
        }

        /// <summary>
        /// The text with every occurrence of the given characters taken out.
        /// </summary>
        public static string Remove(this string value, char[] chars)
        {
            return new string(value.Where(c => !chars.Contains(c)).ToArray());
        }

        /// <summary>
        /// True when the text holds nothing but white space.
        /// </summary>
        public static bool IsOnlySpaces(this string value)
        {
            return value != null && value.All(char.IsWhiteSpace);
        }
    }
}

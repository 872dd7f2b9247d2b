/*
 * Marks a field or property with a short abbreviation string and lets any IConvertible value, such
 * as an enum member, read it back through GetAbbreviation.
 */
using BradeLia.Net.Extensions.Primitives;
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field)]
    public class AbbreviationAttribute : Attribute
    {
        public string Abbreviation { get; }

        public AbbreviationAttribute(string abbreviation)
        {
            Abbreviation = abbreviation;
        }
    }

    internal static class AbbreviationAttributeExtensions
    {
        /// <summary>
        /// Hands the lookup to GetAttribute and passes a selector that picks Abbreviation from the
        /// attribute it finds.
        /// </summary>
        public static string GetAbbreviation<T>(this T e)
            where T : IConvertible
            => e.GetAttribute<AbbreviationAttribute, string>(x => x.Abbreviation);
    }
}

/*
 * Reads the Abbreviation from a value's AbbreviationAttribute through the shared GetAttribute
 * helper; T must be IConvertible, as enum values are.
 */
using System;
using BradeLia.Net.Extensions.Primitives;

namespace BradeLia.Common.Attributes
{
  internal static class AbbreviationAttributeExtensions
  {
    public static string GetAbbreviation<T>(this T e)
        where T : IConvertible
    {
      return e.GetAttribute<AbbreviationAttribute, string>(x => x.Abbreviation);
    }
  }
}

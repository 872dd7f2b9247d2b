/*
 * Attribute for a property or field that stores an abbreviation string exactly as passed to its
 * constructor.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class AbbreviationAttribute : Attribute
  {
    public string Abbreviation { get; }

    public AbbreviationAttribute(string abbreviation)
    {
      Abbreviation = abbreviation;
    }
  }
}

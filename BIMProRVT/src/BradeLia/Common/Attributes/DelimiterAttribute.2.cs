/*
 * Attribute for a property or field carrying a delimiter string that is set once, by the
 * constructor, through a private setter.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class DelimiterAttribute : Attribute
  {
    public string Delimiter { get; private set; }

    public DelimiterAttribute(string delimiter)
    {
      this.Delimiter = delimiter;
    }
  }
}

/*
 * Internal attribute for a property or field that holds a default file extension string, stored
 * unchanged.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  internal class DefaultExtensionAttribute : Attribute
  {
    public string DefaultExtension { get; }

    public DefaultExtensionAttribute(string extension)
    {
      this.DefaultExtension = extension;
    }
  }
}

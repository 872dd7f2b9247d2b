/*
 * Internal attribute for a property or field carrying a filter string, stored unchanged and read
 * through Filter.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  internal class FileDialogFilterAttribute : Attribute
  {
    public string Filter { get; }

    public FileDialogFilterAttribute(string filter)
    {
      this.Filter = filter;
    }
  }
}

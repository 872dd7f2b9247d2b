/*
 * Reads the ToolTip text from a value's ToolTipAttribute through the shared GetAttribute helper,
 * for any IConvertible value.
 */
using System;
using BradeLia.Net.Extensions.Primitives;

namespace BradeLia.Common.Attributes
{
  internal static class ToolTipAttributeExtensions
  {
    public static string GetTooltip<T>(this T e)
    where T : IConvertible
    {
      return e.GetAttribute<ToolTipAttribute, string>(x => x.ToolTip);
    }
  }
}

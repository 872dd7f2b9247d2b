/*
 * Attribute for a property or field holding tooltip text exactly as passed in.
 */
using System;

namespace BradeLia.Common.Attributes
{
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class ToolTipAttribute : Attribute
  {
    public string ToolTip { get; }

    public ToolTipAttribute(string toolTip)
    {
      ToolTip = toolTip;
    }
  }
}

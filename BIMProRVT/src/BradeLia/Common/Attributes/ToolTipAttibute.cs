/*
 * Attaches tooltip text to a field or property, and GetTooltip reads it back for an IConvertible
 * value by asking GetAttribute for the ToolTipAttribute and selecting its ToolTip string.
 */
using BradeLia.Net.Extensions.Primitives;
using System;

namespace BradeLia.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property
                    | AttributeTargets.Field)]
    public class ToolTipAttribute : Attribute
    {
        public string ToolTip { get; }

        public ToolTipAttribute(string toolTip)
        {
            ToolTip = toolTip;
        }

    }

    internal static class ToolTipAttributeExtensions
    {
        public static string GetTooltip<T>(this T e)
            where T : IConvertible
            => e.GetAttribute<ToolTipAttribute, string>(x => x.ToolTip);
    }


}

/*
 * Defines the Quick Tag ribbon entry as a subclass of RunQuickTag_Setup that overrides only HasUI
 * and the button and inherits the rest, including how the command runs.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using System;

namespace BP.Commands.Annotation
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunQuickTag : RunQuickTag_Setup
    {
        /// <summary>
        /// Replaces the inherited value with false for this entry only.
        /// </summary>
        internal override bool HasUI => false;

        /// <summary>
        /// Joins the QuickTag split at Order 1.3 and reuses RunQuickTag_Setup.ToolTipDes instead of
        /// declaring its own tooltip.
        /// </summary>
        internal override BradeLiaButton Button
        {
            get
            {
                return new BradeLiaStackedSplitButton()
                {
                    ButtonName = "Quick Tag",
                    ButtonID = Name,
                    SplitName = "QuickTag",
                    GroupName = "Annotation",
                    Order = 1.3,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickTag_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickTag_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickTag_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.QuickTag_16_Dark.IntPtr,
                    ToolTip = RunQuickTag_Setup.ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }
    }
}

/*
 * Adds a visible ribbon entry that runs the inherited auto-spool command with the option for
 * elements with olets and taps. The tooltip presents this as one spool per selected duct element.
 * The class itself only supplies that option, a tooltip and a stacked button; RunAutoSpool carries
 * out the spooling.
 */
using Autodesk.Revit.Attributes;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using JALLEVIO.Commands.Spools;
using System;

namespace BP.Commands.Spools
{
    [Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class SpoolEachDuct : RunAutoSpool
    {
        internal static string ToolTipDes = "Generate separate spools for each selected duct element. \n\nHow to Use: Select multiple duct elements and click the \"Spool Each Duct\" command to automatically create individual spools for each selected element.This allows for efficient prefabrication of each duct element.";

        /// <summary>
        /// The option chosen here is what makes this command spool each element separately. How
        /// elements are grouped under it is decided by the inherited command.
        /// </summary>
        internal override AutoSpoolOption AutoSpoolOption => AutoSpoolOption.ByRules_BuiltIn_ElementsWithOletsAndTaps;

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // A stacked button at Order 3.0 that uses RibbonBuilder.VisibilityDefault().
                // Unlike the hidden auto-spool variants, it is shown under the default rule.
                return new BradeLia.Revit.Ribbon.BradeLiaStackedButton()
                {
                    ButtonName = "Spool Each Duct",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 3.0,
                    SmallIcon = EmbeddedResource.SpoolEachDuct_16.IntPtr,
                    LargeIcon = EmbeddedResource.SpoolEachDuct_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.SpoolEachDuct_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.SpoolEachDuct_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };
            }
        }
    }
}

/*
 * Describes a ribbon button that opens the hanger placement rules setup. Its RunMethod creates a
 * HangerPlacementRulesSetup bound to this command and returns whatever that reports. Unlike the
 * placement commands in this group, it builds a plain BradeLiaButton rather than a stacked split
 * button, and it sets no visibility predicate.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Ribbon;
using System;
using System.Windows;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Opens the hanger placement rules setup.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerRules : ObroLix.HELPERS.IBIMProCommand
    {
        internal static string ToolTipDes = "Setup Rules.";
        // Overriding base properties using internal modifier
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return false; } }
        internal override bool RequirePackage { get { return false; } }

        internal override BradeLiaButton Button
        {
            get
            {
                // Order 0 is the lowest value in this group's numbering, below Single Rod Hangers
                // at 1.2. The line break in ButtonName separates the label's two words.
                return new BradeLiaButton
                {
                    ButtonName = "Hanger\nRules",
                    ButtonID = Name,
                    GroupName = "New BRADELIA BIM Hangers",
                    Order = 0,
                    // Icons light
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerRules_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerRules_32.IntPtr,
                    // Icons dark
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerRules_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.HangerRules_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                };
            }
        }

        /// <summary>
        /// Delegates to HangerPlacementRulesSetup and returns its result as-is.
        /// </summary>
        private protected override Autodesk.Revit.UI.Result RunMethod()
        {
            // The setup object is created fresh for every run and receives the command itself.
            var hrs = new HangerPlacementRulesSetup(this);
            return hrs.RunMethod();
        }
    }
}

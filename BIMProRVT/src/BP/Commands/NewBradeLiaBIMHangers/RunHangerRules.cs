/*
 * Adds the Hanger Rules button. Its run step passes control to HangerPlacementRulesSetup:
 * RunMethod builds one bound to this command and returns the result of its RunMethod.
 */
using Autodesk.Revit.Attributes;
using BIMv3.Rules;
using ObroLix.HELPERS;
using System;
using System.Windows;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunHangerRules : IBIMProCommand
    {
        internal static string ToolTipDes = "Setup Rules.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Order 0 is the lowest value among the hanger buttons shown here. Unlike most of them, no
        /// VisibilityPredicate is assigned, so visibility is left to whatever BradeLiaButton does
        /// when none is set.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Hanger\nRules",
            ButtonID = Name,

            GroupName = BackpackGroup.Hangers,

            Order = 0,
            SmallIcon = EmbeddedResource.HangerRules_16.IntPtr,
            LargeIcon = EmbeddedResource.HangerRules_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.HangerRules_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.HangerRules_16_Dark.IntPtr,

            ToolTip = ToolTipDes,
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The rules setup object receives this command, so it reads the command's members
            // through that reference.
            var hangerPlacementRulesSetup = new HangerPlacementRulesSetup(this);
            return hangerPlacementRulesSetup.RunMethod();
        }
    }
}

/*
 * Defines a Revit command with a button in the "ITM Hangers" ribbon group; running it passes the
 * command to CalculateAnchors.runCalculateAnchors and returns that call's Result.
 */
using Autodesk.Revit.Attributes;
using ObroLix.HELPERS;
using Hangers_Revit.Commands;
using BradeLia.Revit.Ribbon;
using static BradeLia.Revit.Ribbon.RibbonBuilder;
using static BradeLia.UI.Extensions.EmbeddedResource;
using Result = Autodesk.Revit.UI.Result;

namespace ObroLix.Hangers.Commands
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction for this command, so any model edits
    /// in the called code must open their own.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunCalculateAnchors : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The expression body builds a new button object on every read of Button; whether it shows
        /// is decided by NotVisible each time the predicate runs.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Calculate ITM Hanger Anchors",
            ButtonID = Name,
            GroupName = "ITM Hangers",
            Order = 1.8,
            SmallIcon = RackHangerPlacement_16.IntPtr,
            LargeIcon = RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = RackHangerPlacement_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => NotVisible()
        };
        internal static string ToolTipDes = "Finds nearest anchors.";
        private protected override Result RunMethod()
        {
            return CalculateAnchors.runCalculateAnchors(this);
        }
    }
}

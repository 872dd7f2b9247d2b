/*
 * Declares a developer ribbon command labeled "Select Connected." RunMethod delegates to
 * SelectConnected, which returns Result.Succeeded without reading or changing the document. The
 * button's visibility predicate returns false, and it shares the "Traverse" split and the
 * rack-hanger icons with RunSelectAlmostConnected.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Static;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Extensions;
using BradeLia.UI.Extensions;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunSelectConnected : IBIMProCommand
    {
        internal static string ToolTipDes = "Traverse connected";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// VisibilityPredicate is the constant false, so the predicate never reports this button
        /// visible. Order 100.5 puts it just before RunSelectAlmostConnected's 100.6 in the same
        /// split.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "(Dev) Select Connected",
            ButtonID = Name,
            SplitName = "Traverse",

            GroupName = BackpackGroup.Hangers,

            Order = 100.5,
            SmallIcon = EmbeddedResource.RackHangerPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,

            ToolTip = ToolTipDes,
            VisibilityPredicate = () => false
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The result is whatever SelectConnected returns, which is always Succeeded.
            return SelectConnected();
        }

        /// <summary>
        /// Returns Succeeded at once without touching the document or the selection.
        /// </summary>
        private protected Result SelectConnected()
        {
            return Result.Succeeded;
        }
    }
}

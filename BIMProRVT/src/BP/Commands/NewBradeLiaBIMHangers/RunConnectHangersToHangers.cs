/*
 * Adds a ribbon button to the "New BRADELIA BIM Hangers" group. Its command passes the active UI
 * document to the attach utility and returns that utility's result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Ribbon command that attaches a selected hanger to a target trapeze hanger.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunConnectHangersToHangers : IBIMProCommand
    {
        /// <summary>
        /// Tooltip text, which the Button getter copies into the ribbon button's ToolTip.
        /// </summary>
        internal static string ToolTipDes = "Attach the selected hanger to the target trapeze hanger";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Expression-bodied, so each read builds a new button object. Its Order value of 8 is
        /// higher than the 7.1 used by the align command in the same group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton()
        {
            ButtonName = "Connect Hangers\nto Hangers",
            ButtonID = Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 8,
            SmallIcon = EmbeddedResource.ConnectHangersToHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.ConnectHangersToHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ConnectHangersToHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ConnectHangersToHangers_16_Dark.IntPtr,
            ToolTip = ToolTipDes
        };

        private protected override Result RunMethod()
        {
            // Selection, validation and transactions are all handled inside the utility. Its
            // result is passed through unchanged.
            return HangerAttachDetachUtils.RunAttachHangerToHanger(this.ActiveUIDoc);
        }
    }
}

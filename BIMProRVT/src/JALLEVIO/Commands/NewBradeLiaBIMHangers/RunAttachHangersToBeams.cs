/*
 * Ribbon command that passes the active UI document to
 * HangerAttachDetachUtils.RunAttachHangersToBeams and returns Succeeded when the call returns.
 * Unlike the align command, it leaves the hanger updater running and has no try/finally, so any
 * exception from the call leaves the method uncaught. It needs no network, job or package.
 */
namespace JALLEVIO.Commands.NewBradeLiaBIMHangers
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.UI;
    using DirectShapeControl.Utils;
    using ObroLix.HELPERS;
    using BradeLia.Revit.Ribbon;
    using BradeLia.UI.Extensions;
    using System;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAttachHangersToBeams : IBIMProCommand
    {
        internal static string ToolTipDes = "Attach the hanger rods of the selected pipes to the target beam";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// The button's visibility is decided by RibbonBuilder.VisibilityDefault each time the
        /// predicate runs.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Attach Hangers to Beams",
            ButtonID = Name,
            GroupName = "Hangers",
            Order = 5.1,
            SmallIcon = EmbeddedResource.AttachHangersToBeams_16.IntPtr,
            LargeIcon = EmbeddedResource.AttachHangersToBeams_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AttachHangersToBeams_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AttachHangersToBeams_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override Result RunMethod()
        {
            HangerAttachDetachUtils.RunAttachHangersToBeams(this.ActiveUIDoc);
            return Result.Succeeded;
        }
    }
}

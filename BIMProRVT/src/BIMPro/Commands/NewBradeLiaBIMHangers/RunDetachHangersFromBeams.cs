/*
 * Defines a stacked button in the hanger ribbon group; its command hands the active UI document to
 * HangerAttachDetachUtils.RunDetachHangersFromBeams and does no picking, transaction handling or
 * error handling of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using ObroLix.HELPERS;
using DirectShapeControl.Utils;
using BradeLia.Revit;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace BIMPro.Commands.NewBradeLiaBIMHangers
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunDetachHangersFromBeams : IBIMProCommand
    {
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal static string ToolTipDes = "Detach all hangers from the beams and return to their original state";

        /// <summary>
        /// The button object is built anew on each read of the property; ButtonID takes the
        /// command's Name, and the tooltip text comes from ToolTipDes above.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Detach Hangers From Beams",
            ButtonID = Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 5,
            SmallIcon = EmbeddedResource.DetachHangersFromBeams_16.IntPtr,
            LargeIcon = EmbeddedResource.DetachHangersFromBeams_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.DetachHangersFromBeams_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.DetachHangersFromBeams_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault.Invoke()
        };

        private protected override Result RunMethod()
        {
            // Succeeded is returned whatever the helper does inside, so nothing that happens there
            // reaches Revit as Cancelled or Failed.
            HangerAttachDetachUtils.RunDetachHangersFromBeams(ActiveUIDoc);
            return Result.Succeeded;
        }
    }
}

/*
 * Revit command that places a stacked "Attach Hangers to Beams" button in the New BRADELIA BIM
 * Hangers ribbon group and, when run, passes the active UI document to
 * HangerAttachDetachUtils.RunAttachHangersToBeams. It overrides members of IBIMProCommand: three
 * requirement flags, all set to false, the button description, and RunMethod. The class keeps no
 * state of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;
using static BradeLia.Revit.Ribbon.RibbonBuilder;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Manual transaction mode means Revit does not wrap the command in a transaction, so any model
    /// change made by the helper must open its own Transaction.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAttachHangersToBeams : IBIMProCommand
    {
        /// <summary>
        /// Tooltip text also used by the ribbon button.
        /// </summary>
        internal static string ToolTipDes = "Attach the hanger rods of the selected pipes to the target beam";

        /// <summary>
        /// All three requirement flags return false, so this command asks for no network, job or
        /// package.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// Unlike Align Hangers, this button's visibility is set by VisibilityDefault.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Attach Hangers to Beams",
            ButtonID = this.Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 5.1,
            SmallIcon = EmbeddedResource.AttachHangersToBeams_16.IntPtr,
            LargeIcon = EmbeddedResource.AttachHangersToBeams_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AttachHangersToBeams_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AttachHangersToBeams_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => VisibilityDefault(),
        };

        /// <summary>
        /// Always reports Succeeded; how the attach step ends is decided inside
        /// RunAttachHangersToBeams.
        /// </summary>
        private protected override Result RunMethod()
        {
            // All of the attach work happens in the shared helper, and the active UI document is
            // the only input it receives from here.
            HangerAttachDetachUtils.RunAttachHangersToBeams(ActiveUIDoc);

            return Result.Succeeded;
        }
    }
}

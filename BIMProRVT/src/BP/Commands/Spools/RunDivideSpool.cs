/*
 * Defines the Divide Spool ribbon command: a stacked button in the Spools group whose run method
 * hands the command to SpoolManager.DivideSpool. The DirectShapeHangerUpdater is kept off for the
 * whole call and restored when it ends. The flags require a job but no network connection or
 * package. The steps written in the tooltip describe the pick, isolate and finish sequence the
 * user goes through while the divide routine runs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace BP.Commands.Spools
{
    /// <summary>
    /// Manual modes leave transaction and regeneration handling to the spool manager's divide
    /// routine.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunDivideSpool : IBIMProCommand
    {
        /// <summary>
        /// The tooltip ends with a newline after step 6. Its numbered steps are separated by single
        /// "\n" breaks, while the description and the heading use "\n\n" pairs.
        /// </summary>
        internal static string ToolTipDes = "The Divide Spool command allows you to take a single spool and select items to be removed and placed into a separate new spool. This tool simplifies the process, preventing the need to disassemble and " +
            "reassemble multiple Spools manually.\n\n" +
            "How to Use:\n" +
            "1.   Click the \"Divide Spool\" command.\n" +
            "2.   Select the spool you want to divide.\n" +
            "3.   The selected spool will be isolated to help you focus on selecting the elements to divide.\n" +
            "4.   Select the items to remove from the selected spool.\n" +
            "5.   Click \"Finish\" from the Options Bar\n" +
            "6.   The selected items will be removed from the original spool and placed into a new spool, named with the next available number and assigned to the same package.\n";
        /// <summary>
        /// Dividing works on spools already in the model, so no network connection is required. A
        /// job still is.
        /// </summary>
        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }
        internal override BradeLiaButton Button
        {
            get
            {
                // The stacked variant is shared with Convert Spools. An Order of 4.1 gives it the
                // value just after Convert Spools' 4 within the same group.
                return new BradeLiaStackedButton
                {
                    ButtonName = "Divide\nSpool",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 4.1,
                    SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.DivideSpools_16.IntPtr,
                    LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.DivideSpools_32.IntPtr,
                    LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.DivideSpools_32_Dark.IntPtr,
                    SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.DivideSpools_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => { return BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(); },
                };
            }
        }

        /// <summary>
        /// The hanger updater is disabled for the whole interactive divide, including element
        /// picking. It is always re-enabled when the divide returns or throws.
        /// </summary>
        private protected override Result RunMethod()
        {
            try
            {
                // Because the disable call is inside the try, a throw from it still reaches the
                // finally block that turns the updater back on.
                DirectShapeHangerUpdater.DisableUpdater();
                // The result of the divide routine, including a cancelled pick, is passed straight
                // back to Revit.
                return SpoolManager.DivideSpool(this);
            }
            finally
            {
                DirectShapeHangerUpdater.EnableUpdater();
            }
        }
    }
}

/*
 * Revit command that aligns single rod hangers in the active document, exposed as a stacked ribbon
 * button with light and dark icons. It needs no network, job or package, and its RunMethod runs
 * the alignment with the hanger updater switched off.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Updaters;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;


namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction for the command, so any model
    /// changes must be wrapped in transactions by the called code.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAlignHangers : IBIMProCommand
    {
        internal static string ToolTipDes = "Align single rod hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// A new button object is built on every access; ButtonID comes from the command's Name and
        /// the tooltip from ToolTipDes.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Align\nHangers",
            ButtonID = this.Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 7.1,
            SmallIcon = EmbeddedResource.AlignHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.AlignHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AlignHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AlignHangers_16_Dark.IntPtr,
            ToolTip = ToolTipDes,

        };

        /// <summary>
        /// The hanger updater is off during alignment, so alignment edits do not set it off. If the
        /// alignment throws, the updater is still turned back on here.
        /// </summary>
        private protected override Result RunMethod()
        {
            DirectShapeHangerUpdater.DisableUpdater();

            try
            {
                HangerAlignUtils.RunAlignSingleHangers(ActiveUIDoc);
            }
            finally
            {
                DirectShapeHangerUpdater.EnableUpdater();
            }

            return Result.Succeeded;
        }
    }
}

/*
 * Ribbon command that aligns single rod hangers by passing the active UI document to
 * HangerAlignUtils.RunAlignSingleHangers. The DirectShape hanger updater is disabled before the
 * call and enabled again in finally, so it is restored even when aligning throws; the exception
 * itself is not caught and leaves the method. The command needs no network, job or package and
 * returns Succeeded whenever the call returns.
 */
namespace JALLEVIO.Commands.NewBradeLiaBIMHangers
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.UI;
    using DirectShapeControl.Utils;
    using DirectShapeControl.Utils.Updaters;
    using ObroLix.HELPERS;
    using BradeLia.Revit.Ribbon;
    using BradeLia.UI.Extensions;
    using System;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunAlignHangers : IBIMProCommand
    {
        internal static string ToolTipDes = "Align single rod hangers";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        /// <summary>
        /// A new button description is built on each read of Button, with Order 7.1 within the
        /// Hangers group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Align\nHangers",
            ButtonID = Name,
            GroupName = "Hangers",
            Order = 7.1,
            SmallIcon = EmbeddedResource.AlignHangers_16.IntPtr,
            LargeIcon = EmbeddedResource.AlignHangers_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AlignHangers_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AlignHangers_16_Dark.IntPtr,
            ToolTip = ToolTipDes
        };

        private protected override Result RunMethod()
        {
            // turn updater off
            DirectShapeHangerUpdater.DisableUpdater();

            try
            {
                HangerAlignUtils.RunAlignSingleHangers(this.ActiveUIDoc);
            }
            finally
            {
                // turn updater back on
                DirectShapeHangerUpdater.EnableUpdater();
            }
            return Result.Succeeded;
        }
    }
}

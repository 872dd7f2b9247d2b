/*
 * Describes a stacked ribbon button in the New BRADELIA BIM Hangers group and, when run, hands the
 * active UI document to HangerAlignUtils.StartAddingGalrinixBySelectedHangers. The class holds no
 * instance state. The tooltip text lives in the static ToolTipDes field, and a new button object
 * is built on every read of Button.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using System.Resources;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Ribbon command that adds MEP elements to the run of hangers the user has already selected.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunAssociateHangers : IBIMProCommand
    {
        internal static string ToolTipDes = "Add MEP to Run of existing Hangers.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// ButtonID comes from the inherited Name. In this group's numbering, Order 4.1 falls
        /// between Duct Hangers (3.1) and Attach Pipes/Conduits on Both Sides (7).
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton()
        {
            ButtonName = "Associate Hangers",
            ButtonID = Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 4.1,
            SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.AssociateHangers_16.IntPtr,
            LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.AssociateHangers_32.IntPtr,
            LargeDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.AssociateHangers_32_Dark.IntPtr,
            SmallDarkIcon = BradeLia.UI.Extensions.EmbeddedResource.AssociateHangers_16_Dark.IntPtr,
            ToolTip = ToolTipDes
        };

        private protected override Result RunMethod()
        {
            // Always reports Succeeded, whatever the interactive adding does.
            return AddGalrinixToHangers();
        }

        private protected Result AddGalrinixToHangers()
        {
            // The utility gets only the UI document, so it must find the hanger selection on its
            // own; nothing about the selection is passed from here.
            HangerAlignUtils.StartAddingGalrinixBySelectedHangers(ActiveUIDoc);
            return Result.Succeeded;
        }
    }

}

/*
 * Describes a stacked ribbon button for attaching pipes or conduits on both sides of trapeze
 * tiers. When run, it passes the active UI document to
 * TrapezeHangerTierUtils.StartGalrinixAttachingBySelectedTiers. The command keeps no state of its
 * own: the tier selection is worked out inside that utility from the document it receives, and a
 * new button is built on every read of Button.
 */
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using ObroLix.HELPERS;
using BradeLia.Logging;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.Extensions;
using DirectShapeControl.Model.Hangers.Settings;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace BP.Commands.NewBradeLiaBIMHangers
{
    /// <summary>
    /// Ribbon command that attaches pipes or conduits on both sides of the selected trapeze tiers.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunAttachPipesConduitsOnBothSide : IBIMProCommand
    {
        internal static string ToolTipDes = "Attach Pipes/Conduits on Both Sides.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// ButtonName holds a line break between the two parts of the label. Order 7 is the highest
        /// value among the hanger commands in this group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton()
        {
            ButtonName = "Attach Pipes/Conduits\non Both Sides",
            ButtonID = Name,
            GroupName = "New BRADELIA BIM Hangers",
            Order = 7,
            SmallIcon = EmbeddedResource.AttachPipesBothSides_16.IntPtr,
            LargeIcon = EmbeddedResource.AttachPipesBothSides_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.AttachPipesBothSides_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.AttachPipesBothSides_16_Dark.IntPtr,
            ToolTip = ToolTipDes
        };

        private protected override Result RunMethod()
        {
            // The tier utility's result is returned unchanged, so its cancel or failure reaches
            // Revit directly.
            return TrapezeHangerTierUtils.StartGalrinixAttachingBySelectedTiers(this.ActiveUIDoc);
        }
    }
}

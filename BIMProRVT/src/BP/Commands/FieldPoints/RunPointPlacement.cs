/*
 * Adds the ribbon button for the legacy point-placement tool. Its run step delegates to
 * PointPlacement: RunMethod builds one bound to this command and returns the result of its
 * RunPointPlacement call.
 */
using Autodesk.Revit.Attributes;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using System;
using FieldPoints_Revit;
using BradeLia.UI.Extensions;
using Autodesk.Revit.UI;

namespace BP.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPointPlacement : IBIMProCommand
    {
        /// <summary>
        /// This text is shown as the button's ToolTip through the Button initializer.
        /// </summary>
        internal static string ToolTipDes = "Place Field Points in the model.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// A new stacked-button description is built on each read. Order 1 sits beside
        /// RunPointConverting's Order 1.2 in the same "Legacy Points" group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButtonThree
        {
            ButtonName = "Point\nPlacement (Legacy)",
            ButtonID = Name,

            GroupName = "Legacy Points",

            Order = 1,
            SmallIcon = EmbeddedResource.PointPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.PointPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.PointPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.PointPlacement_16_Dark.IntPtr,

            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The placement object receives this command, so it reads the command's members
            // through that reference.
            var placementAssignment = new PointPlacement(this);
            return placementAssignment.RunPointPlacement();
        }
    }
}

/*
 * Adds the ribbon button for the legacy point-converting tool. Its run step hands control to
 * PointConverting: RunMethod builds one bound to this command and returns whatever result its
 * RunPointConverting call reports.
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
    public class RunPointConverting : IBIMProCommand
    {
        /// <summary>
        /// This text becomes the button's ToolTip in the Button initializer below.
        /// </summary>
        internal static string ToolTipDes = "Convert Points from one type to another.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;

        /// <summary>
        /// Each read of Button builds a new stacked-button description. Order 1.2 places it next to
        /// RunPointPlacement, which uses Order 1 in the same "Legacy Points" group.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButtonThree
        {
            ButtonName = "Point\nConverting (Legacy)",
            ButtonID = Name,

            GroupName = "Legacy Points",

            Order = 1.2,
            SmallIcon = EmbeddedResource.ConvertPoints_16.IntPtr,
            LargeIcon = EmbeddedResource.ConvertPoints_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ConvertPoints_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ConvertPoints_16_Dark.IntPtr,

            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        // This method is invoked by the base class and should contain all our main logic
        private protected override Result RunMethod()
        {
            // The converter receives this command object, so it reaches the command's members
            // through that reference rather than through arguments.
            var placing = new PointConverting(this);
            return placing.RunPointConverting();
        }
    }
}

/*
 * Registers a legacy point-reporting command as a stacked ribbon button and hands its execution to
 * FieldPoints_Revit.PointReporting. The command is built with this instance and returns whatever
 * Result that object's runPointReporting produces.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;

namespace BP.Commands.FieldPoints
{
    /// <summary>
    /// With manual transaction mode Revit opens no transaction for the command, so any model change
    /// must open its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPointReporting : IBIMProCommand
    {
        /// <summary>
        /// All three requirement flags report false.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal static string ToolTipDes = "Report, Import, and Compare Points.";
        /// <summary>
        /// Expression-bodied, so every read builds a new button description, with its ID taken from
        /// the command's Name.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButtonThree
        {
            ButtonName = "Point\nReporting (Legacy)",
            ButtonID = Name,
            GroupName = "Legacy Points",
            Order = 1.1,
            SmallIcon = EmbeddedResource.PointReporting_16.IntPtr,
            LargeIcon = EmbeddedResource.PointReporting_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.PointReporting_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.PointReporting_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        private protected override Result RunMethod()
        {
            // Passes this command so the reporting object can reach the command's context.
            var pointReporting = new FieldPoints_Revit.PointReporting(this);
            return pointReporting.runPointReporting();
        }
    }
}
